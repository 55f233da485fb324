/*
 * Builds the TaskParameters of a single-video task from a VideoSelectionResult, with a one-entry
 * video-to-quality map and a conversion derived from the output type.
 */
using System.Collections.Generic;
using FMDownloaderSDK;
using VideoDownloader.Model.Tasks;

namespace VideoDownloader.Model.TaskParameter
{
    public static class TaskParametersFactory
    {
        /// <summary>
        /// The selection must hold a SingleVideoInfo; otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        public static TaskParameters FromVideoSelectionResult(VideoSelectionResult result, TaskInfo info)
        {
            return new TaskParameters
            {
                Info = info,
                VideoQualityInfoMap = new Dictionary<SingleVideoInfo, QualityInfo>
                {
                    { (SingleVideoInfo)result.AbstractVideoInfo, result.QualityInfo }
                },
                OutputPath = result.OutputPath,
                Action = result.SelectedAction,
                Conversion = result.OutputType.ToConversionType(),
                OutputType = result.OutputType,
                Persistent = result.Persistent
            };
        }
    }
}

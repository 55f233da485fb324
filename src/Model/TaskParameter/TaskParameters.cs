using System.Collections.Generic;
using FMDownloaderSDK;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Tasks;

namespace VideoDownloader.Model.TaskParameter
{
    /// <summary>
    /// Everything a VideoTask needs to download, convert and save one video.
    /// </summary>
    public class TaskParameters : ITaskParameter
    {
        public TaskInfo Info { get; set; }

        public IDictionary<SingleVideoInfo, QualityInfo> VideoQualityInfoMap { get; set; }

        public string OutputPath { get; set; }

        public TaskAction Action { get; set; }

        /// <summary>
        /// The target of DownloadAndConvert.
        /// </summary>
        public ConversionType Conversion { get; set; }

        public OutputType OutputType { get; set; }

        /// <summary>
        /// Stage and temp files of a task restored after a restart, else NotPersistent.
        /// </summary>
        public PersistentParameters Persistent { get; set; }
    }
}

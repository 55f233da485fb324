using System.Collections.Generic;
using FMDownloaderSDK;
using VideoDownloader.Model.Tasks;

namespace VideoDownloader.Model.TaskParameter
{
    public interface ITaskParameter
    {
        TaskInfo Info { get; }

        /// <summary>
        /// The video and the quality chosen for it.
        /// </summary>
        IDictionary<SingleVideoInfo, QualityInfo> VideoQualityInfoMap { get; }
    }
}

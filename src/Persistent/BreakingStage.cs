using System.Linq;

namespace VideoDownloader.Persistent
{
    /// <summary>
    /// The download tasks pass through this states during the entire process
    /// of their operations. <see cref="BreakingStage"/> is used for information
    /// about at which state the task was operating at the moment of restoring.
    /// </summary>
    public enum BreakingStage
    {
        /// <summary> Site parsing: operation for retrieving the url of the media file from the video hosting.</summary>
        Parsing = 0,
        /// <summary> File downloading. </summary>
        Downloading,
        /// <summary>
        /// Error stages sit right after the stage that failed, so reordering changes the stored
        /// numeric values of later members.
        /// </summary>
        DownloadingError,
        /// <summary> File converting. </summary>
        Converting,
        ConvertingError,
        Extracting
    }
}

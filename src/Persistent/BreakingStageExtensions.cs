/*
 * Maps the stage at which a stored task stopped to the action needed to resume it, so a stage and
 * its error variant restart the same action.
 */
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Persistent
{
    /// <summary>
    /// Extension to BreakingStage
    /// </summary>
    public static class BreakingStageExtensions
    {
        public static TaskAction ToTaskAction(this BreakingStage stage)
        {
            switch (stage)
            {
                case BreakingStage.Downloading: 
                case BreakingStage.DownloadingError: return TaskAction.Download;
                case BreakingStage.Converting:
                case BreakingStage.ConvertingError: return TaskAction.Convert;
                case BreakingStage.Extracting: return TaskAction.Extract;

                // Any unlisted stage falls back to downloading.
                default: return TaskAction.Download;
            }
        }
    }
}

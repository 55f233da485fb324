using VideoDownloader.Model.CustomEventArgs;

namespace VideoDownloader.Model.Tasks
{
    public interface IQueueItemCompleted
    {
        /// <summary>
        /// Raised when the item no longer needs its queue slot (finished, failed, paused or stopped).
        /// </summary>
        event QueueItemCompletedEventHandler QueueItemCompleted;

        /// <summary>
        /// Raised when the work has ended, with its result.
        /// </summary>
        event CompletedEventHandler Completed;
    }
}

namespace VideoDownloader.Model.Tasks
{
    /// <summary>
    /// An item the download manager runs: it starts and stops it and splits the speed limit over
    /// the running items.
    /// </summary>
    public interface IQueueItem : IQueueItemCompleted
    {
        /// <summary>
        /// Bytes per second, 0 = unlimited.
        /// </summary>
        int SpeedLimit { set; }

        void Start(object parameters);

        void Stop();

        int WorkingTasksCount { get; }

        /// <summary>
        /// Raised when the item wants to run again, e.g. after a resume.
        /// </summary>
        event QueueItemReadyToStartEventHandler QueueItemReadyToStart;
    }
}

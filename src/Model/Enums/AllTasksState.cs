namespace VideoDownloader.Model.Enums
{
    /// <summary>
    /// The state of the task list as a whole, shown on the taskbar button.
    /// </summary>
    public enum AllTasksState
    {
        Normal,
        OnPause,
        Indeterminate,
        Error
    }
}

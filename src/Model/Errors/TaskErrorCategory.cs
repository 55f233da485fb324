namespace VideoDownloader.Model.Errors
{
    public enum TaskErrorCategory
    {
        [LocalizableDescription("TaskErrorUnknown")]
        Unknown,
        [LocalizableDescription("TaskErrorConnectionProblem")]
        ConnectionProblem,
        [LocalizableDescription("TaskErrorDetectProblem")]
        DetectProblem,
        [LocalizableDescription("TaskErrorDirectoryProblem")]
        DirectoryProblem,
        [LocalizableDescription("TaskErrorNotEnoughFreeSpace")]
        NotEnoughFreeSpace,
        [LocalizableDescription("TaskErrorSaveFileProblem")]
        SaveFileProblem,
        [LocalizableDescription("TaskErrorVideoNotFound")]
        VideoNotFound
    }
}

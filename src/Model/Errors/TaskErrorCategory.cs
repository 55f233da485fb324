/*
 * Broad causes of a failed task. Each label is a resource key that is shown as the raw key when
 * the resources lack it.
 */
namespace VideoDownloader.Model.Errors
{
    public enum TaskErrorCategory
    {
        [LocalizableDescription("TaskErrorUnknown")]
        Unknown,
        [LocalizableDescription("TaskErrorConnectionProblem")]
        ConnectionProblem,
        [LocalizableDescription("TaskErrorDirectoryProblem")]
        DirectoryProblem,
        [LocalizableDescription("TaskErrorSaveFileProblem")]
        SaveFileProblem,
        [LocalizableDescription("TaskErrorVideoNotFound")]
        VideoNotFound
    }
}

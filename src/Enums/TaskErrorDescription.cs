/*
 * Reasons a task fails, each mapped to a localized error description key.
 */
using VideoDownloader.Model;

namespace VideoDownloader.Enums
{
    public enum TaskErrorDescription
    {
        [LocalizableDescription("TaskErrorExtractProblem")]
        CannotExtractAudio,
        [LocalizableDescription("TaskErrorConverterProblem")]
        ConversionFailed
    }
}

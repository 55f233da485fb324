/*
 * Stages and outcomes of a parsing run, including capture errors.
 */
namespace VideoDownloader.Enums
{
    public enum ParsingState
    {
        Opening,
        Detecting,
        Error,
        CaptureError,
        Completed,
        Stopped
    }
}

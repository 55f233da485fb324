/*
 * The states one task moves through, from queued to its final outcome.
 */
namespace VideoDownloader.Model.Enums
{
    public enum State
    {
        Queued,
        Downloading,
        Converting,
        Paused,
        Stopped,
        Completed,
        Failed
    }
}

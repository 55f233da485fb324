/*
 * Lock states, with a separate state for detected adult content.
 */
namespace VideoDownloader.Enums
{
    public enum LockViewModelState
    {
        Lock,
        Unlock,
        AdultDetected
    }
}

/*
 * Declares the Pause and Resume pair for work that can be suspended.
 */
namespace VideoDownloader.Model.Tasks
{
    public interface IPausable
    {
        void Pause();

        void Resume();
    }
}

/*
 * Declares one Restart operation for items that can run again.
 */
namespace VideoDownloader.Model.Tasks
{
    public interface IPlayable
    {
        void Restart();
    }
}

/*
 * Declares Wait, and Continue, which takes a count and returns an int.
 */
namespace VideoDownloader.Model.Tasks
{
    public interface IWaitable
    {
        void Wait();

        int Continue(int count);
    }
}

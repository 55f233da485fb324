/*
 * Folder queries: free space at a path, a same-system-disk test, and a path check.
 */
namespace VideoDownloader.Services
{
    public interface IFolderInfoService
    {
        double AvailableFreeSpace(string path);

        bool TempFolderIsOnSameSystemDisk(string path);

        void CheckPath(string path);
    }
}

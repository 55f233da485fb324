using System;
using System.IO;
using VideoDownloader.Settings;

namespace VideoDownloader.Services
{
    /// <summary>
    /// Disk facts about a folder, read from the drive that holds its root.
    /// </summary>
    public class FolderInfoService : IFolderInfoService
    {
        public double AvailableFreeSpace(string path)
        {
            return new DriveInfo(Root(path)).AvailableFreeSpace;
        }

        public bool TempFolderIsOnSameSystemDisk(string path)
        {
            return string.Equals(Root(path), Root(TempFolderSettings.getTempFolder()), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Creates the folder when missing; throws when it cannot be.
        /// </summary>
        public void CheckPath(string path)
        {
            Directory.CreateDirectory(path);
        }

        private static string Root(string path)
        {
            return Path.GetPathRoot(Path.GetFullPath(path));
        }
    }
}

using System.IO;

namespace VideoDownloader.Settings
{
    public static class TempFolderSettings
    {
        /// <summary>
        /// The program's folder in the system temp folder, created when missing.
        /// </summary>
        public static string getTempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "SelneLix");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}

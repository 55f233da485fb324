using System.Windows;
using VideoDownloader.Settings;

namespace VideoDownloader.Tools
{
    /// <summary>
    /// Message boxes of the quality dialog's free-space check; the temp one names the temp folder.
    /// </summary>
    public static class DravotoMessager
    {
        public static void ShowMessageNoFreeSpaceOnTempPath()
        {
            MessageBox.Show(DravotoVideoDownloader.TaskErrorNotEnoughFreeSpace + ": " + TempFolderSettings.getTempFolder(),
                            DravotoVideoDownloader.TaskError, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void ShowMessageNoFreeSpaceOnOutputPath()
        {
            MessageBox.Show(DravotoVideoDownloader.TaskErrorNotEnoughFreeSpace,
                            DravotoVideoDownloader.TaskError, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}

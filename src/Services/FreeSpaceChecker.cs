/*
 * Decides whether a task's files fit on disk. The constructor works out two sizes. The download
 * size is the link's size. The output size is an estimate for audio extraction or conversion and
 * the link's size otherwise. The constructor also creates the output folder. Check then tests the
 * temp folder's drive against the download size, then the output folder's drive. When both folders
 * share a drive root, the output drive must hold both sizes at once. The first test that fails
 * names the result.
 */
using System;
using System.IO;
using VideoDownloader.Enums;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Settings;

namespace VideoDownloader.Services
{
    /// <summary>
    /// Checks that the temp folder can take the download and the output folder the file the task
    /// writes; on one disk both must fit together.
    /// </summary>
    public class FreeSpaceChecker
    {
        /// <summary>
        /// Built here rather than passed in, so every checker reads the real disks.
        /// </summary>
        private readonly IFolderInfoService _folderInfo = new FolderInfoService();
        private readonly string _outputFolder;
        private readonly double _downloadSize;
        private readonly double _outputSize;

        /// <summary>
        /// Creates the output folder; throws ArgumentException when the output path names none.
        /// </summary>
        public FreeSpaceChecker(VideoSelectionResult result, Link link)
        {
            // GetFullPath resolves a relative path against the current directory. GetDirectoryName
            // gives null for a bare root, which the next line rejects.
            _outputFolder = Path.GetDirectoryName(Path.GetFullPath(result.OutputPath));
            if (string.IsNullOrEmpty(_outputFolder))
                throw new ArgumentException("The output path has no folder: " + result.OutputPath);
            // Constructing a checker therefore touches the disk, and throws when the folder cannot
            // be created.
            _folderInfo.CheckPath(_outputFolder);

            var links = new[] {link};
            var estimator = new OutputSizeEstimator(null);
            _downloadSize = link.Size;
            switch (result.SelectedAction)
            {
                case TaskAction.ExtractAudio:
                    _outputSize = estimator.AudioSize(links);
                    break;
                case TaskAction.DownloadAndConvert:
                    // The conversion is recovered from the selection's output type rather than
                    // passed in.
                    _outputSize = estimator.VideoSize(links, result.OutputType.ToConversionType());
                    break;
                default:
                    // A plain download writes the downloaded file itself, so the output is as
                    // large as the link.
                    _outputSize = link.Size;
                    break;
            }
        }

        public FreeSpaceCheckingResult Check()
        {
            // Only the download has to fit in the temp folder, and it is checked first.
            if (_downloadSize > _folderInfo.AvailableFreeSpace(TempFolderSettings.getTempFolder()))
                return FreeSpaceCheckingResult.NoFreeSpaceOnTempPath;
            // Example: a 500 MB download with a 300 MB output needs 800 MB when the output folder
            // shares the temp folder's root, and only 300 MB otherwise. The tests use a strict
            // greater-than, so free space exactly equal to the need passes.
            double needed = _folderInfo.TempFolderIsOnSameSystemDisk(_outputFolder) ? _downloadSize + _outputSize : _outputSize;
            if (needed > _folderInfo.AvailableFreeSpace(_outputFolder))
                return FreeSpaceCheckingResult.NoFreeSpaceOnOutputPath;
            return FreeSpaceCheckingResult.EnoughFreeSpace;
        }
    }
}

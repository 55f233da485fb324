/*
 * Carries what the user chose for a playlist: which videos, where to save them, what to do with
 * them, the output type, the conversion and one quality for all of them.
 */
using System.Collections.Generic;
using FMDownloaderSDK;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model
{
    public class PlaylistSelectionResult : AbstractSelectionResult
    {
        public PlaylistSelectionResult(PlaylistInfo info, List<SingleVideoInfo> selectedVideos, string outputFolder,
                                       TaskAction action, OutputType type, ConversionType conversion,
                                       PlaylistQuality quality)
        {
            // Stored as AbstractInfo, so readers that need PlaylistInfo members must cast it back.
            AbstractVideoInfo = info;
            // The list is kept by reference, so later changes made by the caller show through.
            SelectedVideos = selectedVideos;
            OutputFolder = outputFolder;
            SelectedAction = action;
            OutputType = type;
            Conversion = conversion;
            SelectedQuality = quality;
        }

        public AbstractInfo AbstractVideoInfo { get; private set; }

        public List<SingleVideoInfo> SelectedVideos { get; private set; }

        public string OutputFolder { get; private set; }

        public TaskAction SelectedAction { get; private set; }

        public OutputType OutputType { get; private set; }

        public ConversionType Conversion { get; private set; }

        public PlaylistQuality SelectedQuality { get; private set; }
    }
}

/*
 * Holds one video download's choices, all set once in the constructor: the source info, the chosen
 * link, the output path, the action, the output type, the duration, the persistence parameters and
 * the iTunes export flag. WithoutDialog builds one without the quality dialog. It derives the
 * output type from the action and builds the path through OutputPathFor, which callers can also
 * use on its own to predict a file name.
 */
using System;
using System.IO;
using Common;
using Common.Tools;
using FMDownloaderSDK;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.TaskParameter;

namespace VideoDownloader.Model
{
    public class VideoSelectionResult : AbstractSelectionResult
    {
        public VideoSelectionResult(AbstractInfo videoInfo, Link link, string outputPath, TaskAction action,
                                    OutputType type, TimeSpan duration, PersistentParameters persistent,
                                    bool needToExportToiTunes)
        {
            AbstractVideoInfo = videoInfo;
            Link = link;
            OutputPath = outputPath;
            SelectedAction = action;
            OutputType = type;
            Duration = duration;
            Persistent = persistent;
            NeedToExportToiTunes = needToExportToiTunes;
        }

        public AbstractInfo AbstractVideoInfo { get; private set; }

        public Link Link { get; private set; }

        /// <summary>
        /// Not stored: each read goes through Link, so Link must be non-null when this is read.
        /// </summary>
        public QualityInfo QualityInfo
        {
            get { return Link.DownloadInfo; }
        }

        public string OutputPath { get; private set; }

        public TaskAction SelectedAction { get; private set; }

        public OutputType OutputType { get; private set; }

        public TimeSpan Duration { get; private set; }

        public PersistentParameters Persistent { get; private set; }

        public bool NeedToExportToiTunes { get; private set; }

        /// <summary>
        /// A selection made without the quality dialog (one-click, a playlist's videos): the file
        /// is named after the title in the folder, with the extension and the output type the
        /// action gives, as the dialog gives them.
        /// </summary>
        public static VideoSelectionResult WithoutDialog(SingleVideoInfo video, Link link, string folder,
                                                         TaskAction action, ConversionType conversion)
        {
            // The action picks the source of the output type. ExtractAudio uses the link's audio
            // type, DownloadAndConvert uses the conversion argument, and every other action uses
            // the link's video type. The conversion argument only matters for DownloadAndConvert
            // here.
            OutputType type = action == TaskAction.ExtractAudio ? OutputType.FromAudioFormat(link.AudioType)
                : action == TaskAction.DownloadAndConvert ? OutputType.FromConversionType(conversion)
                : OutputType.FromVideoFormat(link.VideoType);
            // Selections made this way are never persistent and never exported to iTunes, and they
            // take the duration from the video info.
            return new VideoSelectionResult(video, link, OutputPathFor(folder, video, link, action, conversion), action,
                                            type, video.m_duration, PersistentParameters.NotPersistent, false);
        }

        public static string OutputPathFor(string folder, SingleVideoInfo video, Link link, TaskAction action,
                                           ConversionType conversion)
        {
            // A null title counts as empty. If nothing but whitespace is left after invalid
            // characters are removed, the shared untitled name is used, so the file name never
            // starts empty.
            string title = FilenameTools.RemoveInvalidCharsFromFileName(video.m_title ?? string.Empty);
            if (string.IsNullOrWhiteSpace(title)) title = DravotoCommon.Untitled;
            // The link chooses the extension from the same action and conversion, so the name
            // matches the output type chosen in WithoutDialog.
            return Path.Combine(folder, title + link.GetExtensionByActionAndConversion(action, conversion));
        }
    }
}

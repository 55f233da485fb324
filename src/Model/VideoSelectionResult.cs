using System;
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
    }
}

using System;
using FMDownloaderSDK;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Subtasks;

namespace VideoDownloader.Model.Tasks
{
    /// <summary>
    /// The shown and persisted facts of one video task, taken from the user's selection.
    /// </summary>
    [Serializable]
    public class TaskInfo : ISubtaskInfo
    {
        /// <param name="useRealtimeExtractIfAvailable">The engine has no realtime extraction (audio is
        /// always extracted from the downloaded file), so this is not kept.</param>
        public TaskInfo(VideoSelectionResult result, bool useRealtimeExtractIfAvailable)
        {
            AbstractInfo info = result.AbstractVideoInfo;
            SiteID = ((FMDownloaderSDK.SiteID)info.m_siteID).ToString();
            IsAdult = info.m_isAdult;
            Title = info.m_title;
            Url = info.m_url;
            Duration = result.Duration;
            OutputName = result.OutputPath;
            SelectedAction = result.SelectedAction;
            OutputType = result.OutputType;
            NeedToExportToiTunes = result.NeedToExportToiTunes;
        }

        /// <summary>
        /// The FMDownloaderSDK.SiteID name.
        /// </summary>
        public string SiteID { get; private set; }

        public bool IsAdult { get; private set; }

        public string Title { get; private set; }

        public string Url { get; private set; }

        public TimeSpan Duration { get; private set; }

        public string OutputName { get; private set; }

        public TaskAction SelectedAction { get; private set; }

        public OutputType OutputType { get; private set; }

        public bool NeedToExportToiTunes { get; private set; }
    }
}

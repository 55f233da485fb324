/*
 * Builds a statistics record for one program session. The constructor fills the session-wide
 * fields: a new session id, user id, screen size, program and OS details, browser versions, CPU,
 * RAM, proxy setting and first-run flag. The three public Set methods add per-task fields and
 * return the same builder so calls can be chained. Both selection setters record the chosen action
 * and quality, then pass to SetMediaInfoData for url, site and keyword fields. Field names come
 * from CollectorFieldNames, while Collector and AddToCollector are inherited from the base class.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Common;
using Common.Interfaces;
using Common.Statistics;
using FMDownloaderSDK;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Settings;

namespace VideoDownloader.Services
{
    public class FVDStatisticsCollectorBuilder : StatisticsCollectorBuilderAbstract<FVDStatisticsCollectorBuilder>
    {
        public FVDStatisticsCollectorBuilder(IBrowserInfo browserInfo, ISystemInfo systemInfo)
        {
            // Guid.NewGuid gives each builder instance its own session id, so every builder
            // describes a separate session.
            Collector.Add(CollectorFieldNames.SessionID, Guid.NewGuid());
            Collector.Add(CollectorFieldNames.ProgramName, ApplicationSettings.CurrentApplication.GetDescription());
            Collector.Add(CollectorFieldNames.Guid, ApplicationSettings.Instance.UserID);
            // Width and height are joined with a semicolon, so a 1920 by 1080 primary screen is
            // sent as "1920;1080".
            Collector.Add(CollectorFieldNames.ScreenResolution, String.Concat(Screen.PrimaryScreen.Bounds.Width, ";", Screen.PrimaryScreen.Bounds.Height));
            Collector.Add(CollectorFieldNames.ProgramVersion, ApplicationSettings.Instance.Version);
            Collector.Add(CollectorFieldNames.OSVersion, systemInfo.OsVersion);
            Collector.Add(CollectorFieldNames.Is64BitOS, systemInfo.Is64Bit);
            Collector.Add(CollectorFieldNames.IEVersion, browserInfo.GetIEVersion());
            Collector.Add(CollectorFieldNames.FirefoxVersion, browserInfo.GetFirefoxVersion());
            Collector.Add(CollectorFieldNames.ChromeVersion, browserInfo.GetChromeVersion());
            Collector.Add(CollectorFieldNames.CPU_Name, systemInfo.CpuName);
            Collector.Add(CollectorFieldNames.TotalRAM, systemInfo.TotalRam);
            Collector.Add(CollectorFieldNames.IsGenuineWindows, systemInfo.IsGenuineWindows());
            Collector.Add(CollectorFieldNames.ProxyEnable, UserSettings.Instance.ProxyEnabled);
            Collector.Add(CollectorFieldNames.IsNewUser, ApplicationSettings.Instance.IsFirstRun);
        }

        public FVDStatisticsCollectorBuilder SetVideoSelectionResult(VideoSelectionResult result)
        {
            // Seconds are formatted with the invariant culture, so 90.5 seconds is sent as "90.5"
            // and not "90,5" under a Russian locale.
            Collector.Add(CollectorFieldNames.Duration, result.Duration.TotalSeconds.ToString(CultureInfo.InvariantCulture));
            
            // For DownloadAndConvert the action name gets an underscore and the conversion type
            // appended; any other action is sent by its name alone.
            if (result.SelectedAction == TaskAction.DownloadAndConvert)
            {
                Collector.Add(CollectorFieldNames.SelectedAction, result.SelectedAction + "_" + result.OutputType.ToConversionType());
            }
            else
            {
                Collector.Add(CollectorFieldNames.SelectedAction, result.SelectedAction.ToString());
            }
            Collector.Add(CollectorFieldNames.SelectedQuality, result.QualityInfo.m_qualityID);

            // Media fields are added after the selection fields, through the same public method
            // that callers with only media info can use.
            SetMediaInfoData(result.AbstractVideoInfo);

            return this;
        }

        public FVDStatisticsCollectorBuilder SetMediaInfoData(AbstractInfo mediaInfo)
        {
            Collector.Add(CollectorFieldNames.Url, mediaInfo.m_url);
            Collector.Add(CollectorFieldNames.SiteID, mediaInfo.m_siteID.ToString(CultureInfo.InvariantCulture));
            Collector.Add(CollectorFieldNames.UrlType, mediaInfo.GetUrlType());
            AddKeywords(mediaInfo);

            return this;
        }

        public FVDStatisticsCollectorBuilder SetPlaylistSelectionResult(PlaylistSelectionResult result)
        {
            if (result.SelectedAction == TaskAction.DownloadAndConvert)
            {
                Collector.Add(CollectorFieldNames.SelectedAction, result.SelectedAction + "_" + result.OutputType.ToConversionType());
            }
            else
            {
                Collector.Add(CollectorFieldNames.SelectedAction, result.SelectedAction);
            }
            Collector.Add(CollectorFieldNames.SelectedQuality, result.SelectedQuality);

            SetMediaInfoData(result.AbstractVideoInfo);

            return this;
        }

        /// <summary>
        /// Gives the generic base class this instance typed as the derived builder.
        /// </summary>
        protected override FVDStatisticsCollectorBuilder This
        {
            get { return this; }
        }

        private void AddKeywords(AbstractInfo mediaInfo)
        {
            KeyWordsFromInfo keyWordsFromInfo = new KeyWordsFromInfo();
            // The keywords visitor collects keywords from the media info. VideoKeywords is added
            // only when it finds some, so media without keywords leave the field out.
            mediaInfo.Visit(keyWordsFromInfo);
            if (keyWordsFromInfo.HasKeywords())
            {
                AddToCollector(CollectorFieldNames.VideoKeywords, keyWordsFromInfo.Keywords());
            }
        }
    }
}

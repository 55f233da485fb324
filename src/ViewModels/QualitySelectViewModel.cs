/*
 * Lets the user pick one quality from a list of links for a video, choose whether to download it,
 * extract its audio or convert it, and hands the choice back as a VideoSelectionResult when the
 * view closes. The constructor sorts the links by size, largest first. It then preselects the
 * quality the user picked last time, or the first link if that quality is absent, and computes the
 * audio and video size estimates. Every non-null assignment to SelectedLink recomputes the
 * extension, size estimates, export visibility and highlight brushes. DownloadExecute builds the
 * result and checks free space. Only when there is enough space does it save settings, send
 * statistics and close with the result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Common;
using Common.Interfaces;
using Common.Mediator;
using Common.Statistics;
using Common.Tools;
using FMDownloaderSDK;
using NLog;
using VideoDownloader.Enums;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.Statistics;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Services;
using VideoDownloader.Settings;
using VideoDownloader.Tools;

namespace VideoDownloader.ViewModels
{
    public class QualitySelectViewModel : BaseQualitySelectViewModel
    {
        private readonly bool _isSingleVideo;
        private readonly AbstractInfo _videoInfo;
        private Brush _audioFileSizeBrush;
        private TimeSpan _duration;
        private readonly string _buttonType;
        /// <summary>
        /// Quality id of the link preselected when the view opened; statistics compare the final
        /// choice against it.
        /// </summary>
        private int _lastSelectedQualityID;
        private double _extractedAudioSize;
        private readonly Brush _grayBrush = Brushes.Gray;
        /// <summary>
        /// Red marks the size figure that matches the current option; gray is used for all the
        /// others.
        /// </summary>
        private readonly Brush _redBrush = new SolidColorBrush(Color.FromRgb(190, 40, 5));
        private double _firstColumnWidth;
        /// <summary>
        /// Filled once by InitializeOriginalLinks, in descending Size order.
        /// </summary>
        private ObservableCollection<Model.Parsing.Link> _originalLinks;
        private VideoSelectionResult _result;
        private Model.Parsing.Link _selectedLink;
        private bool _showVideoSize;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public Brush AudioFileSizeBrush
        {
            get { return _audioFileSizeBrush; }
            set
            {
                if (_audioFileSizeBrush == value) return;
                _audioFileSizeBrush = value;
                OnPropertyChanged("AudioFileSizeBrush");
            }
        }

        public string Duration
        {
            // TimeSpan.ToString formats as hours, minutes and seconds, e.g. 65 seconds gives
            // "00:01:05".
            get { return _duration.ToString(); }
        }

        public double FirstColumnWidth
        {
            get { return _firstColumnWidth; }
            set
            {
                if (_firstColumnWidth == value) return;
                _firstColumnWidth = value;
                OnPropertyChanged("FirstColumnWidth");
            }
        }

        public Model.Parsing.Link SelectedLink
        {
            get { return _selectedLink; }
            set
            {
                if (_selectedLink == value) return;
                _selectedLink = value;
                // A null link is stored and announced, but the updates are skipped because
                // UpdateExtension and UpdateBrushes dereference SelectedLink.
                if (value != null)
                {
                    UpdateExtension();
                    UpdateExtractedAudioSize();
                    UpdateEstimatedVideoSize();
                    UpdateExportToiTunesVisibility();
                    UpdateBrushes();
                }
                OnPropertyChanged("SelectedLink");
            }
        }

        public ObservableCollection<Model.Parsing.Link> OriginalLinks
        {
            get { return _originalLinks; }
        }

        public bool ShowVideoSize
        {
            get { return _showVideoSize; }
            set
            {
                if (_showVideoSize == value) return;
                _showVideoSize = value;
                OnPropertyChanged("ShowVideoSize");
            }
        }

        public double ExtractedAudioSize
        {
            get { return _extractedAudioSize; }
            set
            {
                if (_extractedAudioSize == value) return;
                _extractedAudioSize = value;
                OnPropertyChanged("ExtractedAudioSize");
            }
        }

        public VideoSelectionResult Result
        {
            get { return _result; }
        }

        public QualitySelectViewModel(AbstractInfo videoInfo, List<Model.Parsing.Link> links, TimeSpan duration, string buttonType) : base(UserSettings.Instance)
        {
            _videoInfo = videoInfo;
            // Export to iTunes starts off and hidden; UpdateExportToiTunesVisibility may show it
            // once a link is selected.
            NeedToExportToiTunes = false;
            ExportToiTunesVisibility = false;
            _isSingleVideo = _videoInfo is SingleVideoInfo;
            // A null or empty title falls back to DravotoCommon.Untitled, and the output name is
            // derived from the resulting title.
            Title = string.IsNullOrEmpty(videoInfo.m_title) ? DravotoCommon.Untitled : videoInfo.m_title;
            SetOutputName(Title);
            _duration = duration;
            _buttonType = buttonType;

            Mediator<ViewModelMessage>.Instance.Register(width =>
            {
                // The message payload is cast to double; FirstColumnWidth raises a change
                // notification only when the width actually differs.
                FirstColumnWidth = (double) width;
            },
                                       ViewModelMessage.UpdatedCheckboxColumnWidth);
            // Links must be in place before SetLastSelectedLink searches them; its assignment to
            // SelectedLink runs the setter's updates, and the two size updates after it cover the
            // case where the setter returned early.
            InitializeOriginalLinks(links);
            InitializeOutputFiles();
            SetLastSelectedLink();
            UpdateExtractedAudioSize();
            UpdateEstimatedVideoSize();
            SetLastActionAndConversion();
        }

        /// <summary>
        /// With no link selected, the previous ExtractedAudioSize is kept; the estimator receives a
        /// one-element array holding the selected link.
        /// </summary>
        private void UpdateExtractedAudioSize()
        {
            if (SelectedLink != null)
                ExtractedAudioSize = new OutputSizeEstimator(null).AudioSize(new[] {SelectedLink});
        }

        public override bool IsSingleVideo()
        {
            return _isSingleVideo;
        }

        /// <summary>
        /// Same one-link estimate as for audio, but it also depends on SelectedConversionType, so
        /// it must be recomputed whenever that type changes.
        /// </summary>
        protected sealed override void UpdateEstimatedVideoSize()
        {
            if (SelectedLink != null)
                EstimatedVideoSize = new OutputSizeEstimator(null).VideoSize(new[] {SelectedLink},
                                                                         SelectedConversionType);
        }

        private void InitializeOriginalLinks(List<Model.Parsing.Link> links)
        {
            _originalLinks = new ObservableCollection<Model.Parsing.Link>();
            // True if at least one link has a known video size; an empty list gives false.
            ShowVideoSize = links.Any(link => link.VideoSize != VideoSize.Empty);
            // The comparator takes second before first to sort descending: sizes 10, 30, 20 become
            // 30, 20, 10. The caller's list is sorted in place.
            links.Sort((first, second) => second.Size.CompareTo(first.Size));
            foreach (var link in links)
            {
                _originalLinks.Add(link);
            }
        }

        protected override void UpdateExtension()
        {
            // Only single videos rename their output files; for other info types this method does
            // nothing.
            if (_isSingleVideo)
            {
                string videoExtension = SelectedLink.GetExtensionByActionAndConversion(SelectedAction,
                                                                                       SelectedConversionType);
                ChangeOutputNames(videoExtension);
            }
        }

        /// <summary>
        /// Each option block first grays every link's size, then highlights one figure. If more
        /// than one option flag were true, the block that runs last would decide the colours.
        /// </summary>
        protected override void UpdateBrushes()
        {
            if (ConvertOption)
            {
                foreach (var originalLink in OriginalLinks)
                {
                    originalLink.SizeBrush = _grayBrush;
                }                
                    ConvertFileSizeBrush = _redBrush;
                    AudioFileSizeBrush = _grayBrush;                
            }
            if (ExtractAudioOption)
            {
                foreach (var originalLink in OriginalLinks)
                {
                    originalLink.SizeBrush = _grayBrush;
                }    
                    ConvertFileSizeBrush = _grayBrush;
                    AudioFileSizeBrush = _redBrush;        
            }
            if (OnlyDownloadOption)
            {
                foreach (var originalLink in OriginalLinks)
                {
                    originalLink.SizeBrush = _grayBrush;
                }                
                // Only this branch dereferences SelectedLink, highlighting the chosen link's own
                // size.
                SelectedLink.SizeBrush = _redBrush;
                AudioFileSizeBrush = _grayBrush;
                ConvertFileSizeBrush = _grayBrush;
            }
        }

        protected override void DownloadExecute()
        {
            OutputType type = GetOutputType();
            // The result is built before the space check because FreeSpaceChecker reads it.
            string path = FilenameTools.AddIndexToExistingFile(OutputFile.FilePath);
            _result = new VideoSelectionResult(_videoInfo, SelectedLink, path, SelectedAction, type, _duration,
                                               PersistentParameters.NotPersistent, NeedToExportToiTunes);
            FreeSpaceChecker checker;
            try
            {
                checker = new FreeSpaceChecker(_result, SelectedLink);
            }
            catch (Exception ex)
            {
                _logger.WarnException("Argument exception", ex);
                return;
            }
            switch (checker.Check())
            {
                case FreeSpaceCheckingResult.EnoughFreeSpace:
                    // Settings are saved and the view is marked as closed by request before
                    // RequestClose runs, and the statistics carry the same result the caller
                    // receives.
                    SaveTypeAndFolders();
                    SaveSelectedQuality();
                    SetViewClosedByRequest();
                    SetStatisticParametersAndSendMessage(_result);
                    RequestClose.Execute(_result);
                    break;
                // In both low-space cases the user is shown a message, the view stays open and
                // nothing is saved; any other check result does nothing.
                case FreeSpaceCheckingResult.NoFreeSpaceOnTempPath:
                    DravotoMessager.ShowMessageNoFreeSpaceOnTempPath();
                    break;
                case FreeSpaceCheckingResult.NoFreeSpaceOnOutputPath:
                    DravotoMessager.ShowMessageNoFreeSpaceOnOutputPath();
                    break;
            }
        }

        protected override bool DownloadCanExecute()
        {
            return true;
        }

        protected override bool IsNothingSelect()
        {
            return SelectedLink == null;
        }

        protected override void UpdateCollection()
        {
        }

        /// <summary>
        /// Download takes its format from the link's video type and extraction from its audio type;
        /// any other action leaves Unknown.
        /// </summary>
        private OutputType GetOutputType()
        {
            var type = OutputType.Unknown;
            if (SelectedAction == TaskAction.Download)
            {
                // Reads _selectedLink directly, so a link must already be selected.
                type = OutputType.FromVideoFormat(_selectedLink.VideoType);
            }
            else if (SelectedAction == TaskAction.ExtractAudio)
            {
                type = OutputType.FromAudioFormat(_selectedLink.AudioType);
            }
            else if (SelectedAction == TaskAction.DownloadAndConvert)
            {
                // A conversion takes its format from the conversion type, not from the link.
                type = OutputType.FromConversionType(SelectedConversionType);
            }
            return type;
        }

        private void SaveSelectedQuality()
        {
            // Stores the quality id so that SetLastSelectedLink preselects the same quality next
            // time.
            UserSettings.Instance.LastSelectedQuality = SelectedLink.DownloadInfo.m_qualityID;
        }

        private void SetLastSelectedLink()
        {
            int quality = UserSettings.Instance.LastSelectedQuality;
            // The first link whose quality id equals the stored one wins.
            var link = _originalLinks.ToList().Find(
                item => item.DownloadInfo.m_qualityID == quality);
            
            if (link != null)
            {
                // Assigning through the property runs all the setter's updates.
                SelectedLink = link;
            }
            else
            {
                if (_originalLinks.Count != 0)
                {
                    // With no match, the first link is the largest, since the list is sorted by
                    // descending size; an empty list leaves SelectedLink null.
                    SelectedLink = _originalLinks.First();
                }
            }
            if (_selectedLink != null)
            {
                // Recorded only when something was selected; otherwise it keeps its default of 0.
                _lastSelectedQualityID = _selectedLink.DownloadInfo.m_qualityID;
            }
        }


        protected override string GetExtensionForDialog()
        {
            // Uses the same action-and-conversion rule as UpdateExtension, so the dialog's
            // extension matches the output name.
            return SelectedLink.GetExtensionByActionAndConversion(SelectedAction, SelectedConversionType);
        }

        protected override void FillSizes()
        {
        }

        private void SetStatisticParametersAndSendMessage(VideoSelectionResult result)
        {
            IBrowserInfo browserInfo = new BrowserInfo();
            ISystemInfo systemInfo = new SystemInfo();

            new FVDStatisticsCollectorBuilder(browserInfo, systemInfo)
                .WithStatisticsSender(StatisticsSenders.Instance.Quality)
                .AddToCollector(CollectorFieldNames.ButtonType, _buttonType)
                .AddToCollector(CollectorFieldNames.OneClickModeEnable, false)
                .AddToCollector(CollectorFieldNames.DefaultQuality, _lastSelectedQualityID)
                .AddToCollector(CollectorFieldNames.AvailableYoutubeQualities, GetYoutubeQualities())
                .AddToCollector(CollectorFieldNames.QualitiesCount, _originalLinks.Count)
                .AddToCollector(CollectorFieldNames.QualityChanged, _lastSelectedQualityID != result.QualityInfo.m_qualityID)
                .SetVideoSelectionResult(result)
                .WithStatisticsSender(StatisticsSenders.Instance.Quality)
                .GetCollector()
                .SendMessage();
        }

        private IEnumerable<string> GetYoutubeQualities()
        {
            // Quality ids in the sorted link order, turned into strings and materialized with
            // ToList.
            return _originalLinks.Select(link => link.DownloadInfo.m_qualityID.ToString()).ToList();
        }
    }
}

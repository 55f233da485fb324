/*
 * Builds the playlist dialog's state from a PlaylistInfo: one checkable item per video, one
 * combobox entry per PlaylistQuality value, and the output folder list inherited from
 * BaseQualitySelectViewModel. A quality change runs FillSizes, UpdateEstimatedVideoSize and
 * UpdateCollection. That way each row's size, the total estimate and the already-downloaded
 * markers all follow the link that PickLink chooses. Checking or unchecking a video only
 * recomputes the total. On confirmation DownloadExecute packs the checked videos into a
 * PlaylistSelectionResult, remembers the folder for this playlist's URL and the quality in the
 * settings, sends statistics and closes the dialog with the result.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Common;
using Common.Commands;
using Common.Tools;
using Common.ViewModels;
using FMDownloaderSDK;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.Statistics;
using VideoDownloader.Services;
using VideoDownloader.Settings;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// Dialog model for a playlist: the user ticks the videos, picks one quality for all of them,
    /// the action and the folder; on confirmation it closes with a PlaylistSelectionResult.
    /// </summary>
    public class PlaylistSelectViewModel : BaseQualitySelectViewModel
    {
        private readonly PlaylistInfo _info;
        private readonly IPlaylistXmlReader _playlistXmlReader;
        /// <summary>
        /// Items keep the order of info.m_videos, and DownloadExecute keeps that order for the
        /// checked ones.
        /// </summary>
        private readonly ObservableCollection<PlaylistVideoItemViewModel> _videos = new ObservableCollection<PlaylistVideoItemViewModel>();
        private readonly ObservableCollection<IQualitySelectComboboxItemViewModel> _qualities = new ObservableCollection<IQualitySelectComboboxItemViewModel>();
        /// <summary>
        /// Set to one of _qualities in the constructor; it must not be null afterwards, since
        /// PickLink and DownloadExecute read its Quality.
        /// </summary>
        private IQualitySelectComboboxItemViewModel _selectedQuality;
        // Brushes, kept as object like Link.SizeBrush.
        private readonly object _grayBrush = Brushes.Gray;
        private readonly object _redBrush = new SolidColorBrush(Color.FromRgb(190, 40, 5));
        /// <summary>
        /// Assigned only through VideoSizeBrush, which UpdateBrushes sets to one of the two stored
        /// brushes.
        /// </summary>
        private object _videoSizeBrush;

        public PlaylistSelectViewModel(PlaylistInfo info, IPlaylistXmlReader playlistXmlReader) : base(UserSettings.Instance)
        {
            _info = info;
            _playlistXmlReader = playlistXmlReader;
            // A playlist with no title gets the shared Untitled text, and that same text seeds the
            // output name.
            Title = string.IsNullOrEmpty(info.m_title) ? DravotoCommon.Untitled : info.m_title;
            SetOutputName(Title);
            // One entry per PlaylistQuality value, in the order Enum.GetValues returns them.
            foreach (PlaylistQuality quality in Enum.GetValues(typeof(PlaylistQuality)))
            {
                _qualities.Add(new PlaylistQualityItemViewModel(quality));
            }
            // First throws InvalidOperationException when no entry matches the saved quality;
            // since every enum value is listed above, that happens only for a saved value outside
            // the enum.
            _selectedQuality = _qualities.First(item => item.Quality == _settings.LastSelectedPlaylistQuality);
            foreach (SingleVideoInfo video in info.m_videos)
            {
                var item = new PlaylistVideoItemViewModel(video);
                // Lets a tick change update the total size; the handler reacts to IsChecked alone.
                item.PropertyChanged += VideoPropertyChanged;
                _videos.Add(item);
            }
            // The videos and the quality must exist before the first output folder is selected,
            // since that looks for files already downloaded there.
            InitializeOutputFiles();
            // Runs after InitializeOutputFiles so the remembered folder can be moved to the top of
            // the list that call built.
            OfferRememberedFolder();
            SetLastActionAndConversion();
            // FillSizes and UpdateEstimatedVideoSize both go through PickLink, so they need
            // _selectedQuality, which is set above.
            FillSizes();
            UpdateEstimatedVideoSize();
        }

        public ObservableCollection<PlaylistVideoItemViewModel> Videos
        {
            get { return _videos; }
        }

        public ObservableCollection<IQualitySelectComboboxItemViewModel> Qualities
        {
            get { return _qualities; }
        }

        public IQualitySelectComboboxItemViewModel SelectedQuality
        {
            get { return _selectedQuality; }
            set
            {
                // Reassigning the same item does nothing: no recalculation and no change notice.
                if (_selectedQuality == value) return;
                _selectedQuality = value;
                // Sizes, the total and the existing-file markers are all recomputed, because each
                // of them comes from PickLink with the new quality.
                FillSizes();
                UpdateEstimatedVideoSize();
                UpdateCollection();
                OnPropertyChanged("SelectedQuality");
            }
        }

        /// <summary>
        /// Colour of the videos' own sizes: highlighted while only downloading.
        /// </summary>
        public Brush VideoSizeBrush
        {
            get { return (Brush)_videoSizeBrush; }
            set
            {
                // Compared by reference; UpdateBrushes always assigns one of two stored objects,
                // so repeating the same one raises no change notice.
                if (ReferenceEquals(_videoSizeBrush, value)) return;
                _videoSizeBrush = value;
                OnPropertyChanged("VideoSizeBrush");
            }
        }

        public override bool IsSingleVideo()
        {
            return false;
        }

        /// <summary>
        /// The converted size of the checked videos at the chosen quality.
        /// </summary>
        protected override void UpdateEstimatedVideoSize()
        {
            // Only checked videos count, each through the link PickLink chooses for the current
            // quality; with none checked an empty array is passed.
            EstimatedVideoSize = new OutputSizeEstimator(null).VideoSize(
                _videos.Where(video => video.IsChecked).Select(PickLink).ToArray(), SelectedConversionType);
        }

        protected override void FillSizes()
        {
            foreach (var video in _videos)
            {
                // Each row shows the size of the chosen link, not the size after conversion.
                video.Size = PickLink(video).Size;
            }
        }

        protected override void UpdateBrushes()
        {
            // The red brush goes to the converted size while ConvertOption is on and to the
            // per-video sizes while OnlyDownloadOption is on; the other one gets gray.
            ConvertFileSizeBrush = (Brush)(ConvertOption ? _redBrush : _grayBrush);
            VideoSizeBrush = (Brush)(OnlyDownloadOption ? _redBrush : _grayBrush);
        }

        protected override void DownloadExecute()
        {
            // An output type is set only for download-and-convert; every other action leaves it
            // Unknown.
            OutputType type = SelectedAction == TaskAction.DownloadAndConvert
                ? OutputType.FromConversionType(SelectedConversionType)
                : OutputType.Unknown;
            // Unchecked videos are dropped here, and the rest keep their list order.
            var result = new PlaylistSelectionResult(_info, _videos.Where(video => video.IsChecked).Select(video => video.SingleVideoInfo).ToList(),
                                                     OutputFile.FilePath, SelectedAction, type, SelectedConversionType, _selectedQuality.Quality);
            // Maps the playlist URL to the chosen folder, which OfferRememberedFolder reads the
            // next time the same playlist is opened.
            _playlistXmlReader.AddPlaylistToPlaylistDictionary(_info.m_url, OutputFile.FilePath);
            _settings.LastSelectedPlaylistQuality = _selectedQuality.Quality;
            SaveTypeAndFolders();
            SetViewClosedByRequest();
            new FVDStatisticsCollectorBuilder(new BrowserInfo(), new SystemInfo())
                .WithStatisticsSender(StatisticsSenders.Instance.Quality)
                .SetPlaylistSelectionResult(result)
                .GetCollector()
                .SendMessage();
            // Last step: the settings are saved and the statistics sent before the result goes to
            // RequestClose.
            RequestClose.Execute(result);
        }

        protected override bool DownloadCanExecute()
        {
            // Download is allowed while at least one video is checked.
            return !IsNothingSelect();
        }

        protected override bool IsNothingSelect()
        {
            return !_videos.Any(video => video.IsChecked);
        }

        /// <summary>
        /// Marks the videos whose file is already in the chosen folder.
        /// </summary>
        protected override void UpdateCollection()
        {
            foreach (var video in _videos)
            {
                // The expected path depends on the folder, the video, the chosen link, the action
                // and the conversion, so a change to any of them calls for this again.
                string path = VideoSelectionResult.OutputPathFor(OutputFile.FilePath, video.SingleVideoInfo, PickLink(video),
                                                          SelectedAction, SelectedConversionType);
                // Only a file that exists at this moment counts; otherwise null clears the marker.
                video.ExistingFilePath = File.Exists(path) ? path : null;
            }
        }

        /// <summary>
        /// The action or conversion changes the videos' extensions, so the existing files are
        /// looked up again.
        /// </summary>
        protected override void UpdateExtension()
        {
            UpdateCollection();
        }

        private Link PickLink(PlaylistVideoItemViewModel video)
        {
            // Uses the same choice PlaylistViewModel makes when it builds the tasks, so sizes and
            // existing-file checks match what will be downloaded.
            return PlaylistViewModel.PickLink(video.SingleVideoInfo, _selectedQuality.Quality);
        }

        /// <summary>
        /// The folder this playlist went to last time comes first and is selected.
        /// </summary>
        private void OfferRememberedFolder()
        {
            string folder;
            // A playlist with no remembered folder leaves the list and the selection unchanged.
            if (!_playlistXmlReader.GetPlaylistDictionary().TryGetValue(_info.m_url, out folder)) return;
            // Matched by exact string equality of the full path.
            OutputPathViewModel remembered = OutputFiles.FirstOrDefault(file => file.FilePath == folder);
            if (remembered == null)
                remembered = new OutputPathViewModel(Path.GetFileName(folder), Path.GetDirectoryName(folder));
            else
                OutputFiles.Remove(remembered);
            OutputFiles.Insert(0, remembered);
            OutputFile = remembered;
        }

        private void VideoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only check changes matter; the Size and ExistingFilePath changes this dialog makes
            // itself are ignored.
            if (e.PropertyName == "IsChecked")
            {
                UpdateEstimatedVideoSize();
            }
        }
    }

    /// <summary>
    /// One video of the playlist dialog.
    /// </summary>
    public class PlaylistVideoItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Every video starts checked.
        /// </summary>
        private bool _isChecked = true;
        private long _size;
        private string _existingFilePath;
        private ICommand _showInFolderCommand;

        public PlaylistVideoItemViewModel(SingleVideoInfo video)
        {
            SingleVideoInfo = video;
        }

        public SingleVideoInfo SingleVideoInfo { get; private set; }

        public string Title
        {
            get { return SingleVideoInfo.m_title; }
        }

        public TimeSpan Duration
        {
            get { return SingleVideoInfo.m_duration; }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value) return;
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Bytes of the link the chosen quality picks.
        /// </summary>
        public long Size
        {
            get { return _size; }
            set
            {
                if (_size == value) return;
                _size = value;
                OnPropertyChanged("Size");
            }
        }

        /// <summary>
        /// The file of this video already in the output folder, or null.
        /// </summary>
        public string ExistingFilePath
        {
            get { return _existingFilePath; }
            set
            {
                if (_existingFilePath == value) return;
                _existingFilePath = value;
                OnPropertyChanged("ExistingFilePath");
                // IsAlreadyDownloaded is derived from this path, so its notice is raised with it.
                OnPropertyChanged("IsAlreadyDownloaded");
            }
        }

        public bool IsAlreadyDownloaded
        {
            get { return _existingFilePath != null; }
        }

        public ICommand ShowInFolderCommand
        {
            // The explorer /select switch opens the folder with the file highlighted; the quotes
            // keep a path with spaces in one argument.
            get
            {
                // Shown only while IsAlreadyDownloaded.
                return _showInFolderCommand ?? (_showInFolderCommand = new DelegateCommand(
                    () => Process.Start("explorer.exe", "/select,\"" + _existingFilePath + "\"")));
            }
        }
    }

    /// <summary>
    /// Combobox entry for one PlaylistQuality; its text is the enum value's description.
    /// </summary>
    public class PlaylistQualityItemViewModel : IQualitySelectComboboxItemViewModel
    {
        public PlaylistQualityItemViewModel(PlaylistQuality quality)
        {
            Quality = quality;
        }

        public PlaylistQuality Quality { get; private set; }

        public string Text
        {
            get { return Quality.GetDescription(); }
        }
    }
}

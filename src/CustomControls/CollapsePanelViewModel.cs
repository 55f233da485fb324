/*
 * Exposes the download manager's speed limit and concurrent-download limit to a panel for binding.
 * Most getters read straight from the DownloadManager singleton. Setters write the chosen string
 * back to it, then refresh the matching item list and raise change notifications. When the manager
 * reports that either collection changed, every bound property is announced again at once, so the
 * view re-reads them all.
 */
using System.Collections.ObjectModel;
using Common.ViewModels;
using VideoDownloader.Services;
using VideoDownloader.TaskManagers;


namespace VideoDownloader.CustomControls
{
    internal class CollapsePanelViewModel : ViewModelBase
    {
        private ObservableCollection<string> _speedLimitItemSource;
        private ObservableCollection<string> _downloadLimitItemSource;

        public CollapsePanelViewModel()
        {
            SelectedSpeed = DownloadManager.Instance.MaxSpeedString;
            // _currentCountLimit starts null, so this assignment passes the setter's guard. It
            // stores the count, fills DownloadLimitItemSource and writes the same string back to
            // the manager, unless the manager's string is itself null.
            SelectedCount = DownloadManager.Instance.MaxDownloadsString;
            // Both events go to one handler that raises notifications for every property, so
            // either change refreshes the whole panel.
            DownloadManager.Instance.SpeedCollectionChanged += CollectionChanged;
            DownloadManager.Instance.DownloadsCountCollectionChanged += CollectionChanged;
            // The SelectedSpeed assignment above returns at once because the value already equals
            // MaxSpeedString, so the speed list has to be loaded here explicitly.
            SpeedLimitItemSource = DownloadManager.Instance.GetSpeedList();
        }

        public ObservableCollection<string> DownloadLimitItemSource
        {
            get
            {
                return _downloadLimitItemSource;
            }

            set
            {
                if (_downloadLimitItemSource == value)
                    return;

                _downloadLimitItemSource = value;
                OnPropertyChanged("DownloadLimitItemSource");
            }
        }

        /// <summary>
        /// Only raises notifications and does not reload either item source, so bindings re-read
        /// whatever the getters return at that moment.
        /// </summary>
        private void CollectionChanged()
        {
            OnPropertyChanged("SpeedLimitItemSource");
            OnPropertyChanged("DownloadLimitItemSource");
            OnPropertyChanged("SelectedItemValueSpeedLimit");
            OnPropertyChanged("SelectedItemValueCountLimit");
            OnPropertyChanged("SelectedSpeed");
            OnPropertyChanged("SelectedCount");
            OnPropertyChanged("IsSpeedUnlimited");
            OnPropertyChanged("IsDownloadsCountUnlimited");
        }


        public bool IsSpeedUnlimited
        {
            get { return !DownloadManager.Instance.IsMaxSpeedLimited(); }
        }

        public bool IsDownloadsCountUnlimited
        {
            get { return !DownloadManager.Instance.IsMaxDownloadsLimited(); }
        }

        public string SelectedSpeed
        {
            get { return DownloadManager.Instance.MaxSpeedString; }
            set
            {
                // A null value and a value equal to the current one are both ignored, so neither
                // rebuilds the list.
                if (DownloadManager.Instance.MaxSpeedString == value || value == null)
                    return;

                DownloadManager.Instance.MaxSpeedString = value;

                // The manager is updated first, and the chosen value is then passed to
                // GetSpeedList to build the new list.
                SpeedLimitItemSource = DownloadManager.Instance.GetSpeedList(value);
                OnPropertyChanged("SelectedItemValueSpeedLimit");
                OnPropertyChanged("IsSpeedUnlimited");
            }
        }

        public ObservableCollection<string> SpeedLimitItemSource
        {
            get
            {
                return _speedLimitItemSource;
            }

            set
            {
                if (_speedLimitItemSource == value)
                    return;

                _speedLimitItemSource = value;
                OnPropertyChanged("SpeedLimitItemSource");
            }
        }

        /// <summary>
        /// Unlike the speed, the count is cached here, and the getter returns this field rather
        /// than the manager's string.
        /// </summary>
        private string _currentCountLimit;

        public string SelectedCount
        {
            get { return _currentCountLimit; }
            set
            {
                if (_currentCountLimit == value || value == null)
                    return;

                _currentCountLimit = value;
                // The count list is fetched before the manager is updated and takes no argument,
                // unlike the speed list.
                DownloadLimitItemSource = DownloadManager.Instance.GetDownloadsCountList();

                DownloadManager.Instance.MaxDownloadsString = _currentCountLimit;
                OnPropertyChanged("SelectedItemValueCountLimit");
                OnPropertyChanged("IsDownloadsCountUnlimited");
            }
        }

        public string SelectedItemValueCountLimit
        {
            get
            {
                // When the count is unlimited, the raw selected string is shown with no suffix.
                if (!DownloadManager.Instance.IsMaxDownloadsLimited())
                    return SelectedCount;
                // Uses exact string equality: "1" gives "1 " plus DravotoVideoDownloader.Video,
                // while "3" gives "3 " plus DravotoVideoDownloader.Videos, and "01" would also
                // take the plural.
                return DownloadManager.Instance.MaxDownloadsString == "1" ? DownloadManager.Instance.MaxDownloadsString + " " + DravotoVideoDownloader.Video : DownloadManager.Instance.MaxDownloadsString + " " + DravotoVideoDownloader.Videos;
            }
        }

        public bool RedSquareVisible
        {
            get { return DownloadManager.Instance.IsMaxSpeedLimited(); }
        }

        public bool GreenSquareVisible
        {
            get { return DownloadManager.Instance.IsMaxDownloadsLimited(); }
        }
    }
}

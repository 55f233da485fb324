/*
 * Wraps one history record for display. It exposes the record's fields as read-only properties and
 * offers commands to remove the record, open the downloaded file, show it in Explorer, or open its
 * page or second URL in the browser. The constructor works out the thumbnail and site icon, then
 * subscribes to the settings-saved event so both are worked out again after every save. That lets
 * a change to the hide-adult-thumbnails setting reach rows that already exist. Commands are
 * created on first access and reused. When opening the file fails, the user gets an open-with
 * dialog or a message, while failures in the folder and browser commands are swallowed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common;
using Common.Commands;
using Common.ViewModels;
using Dravoto.Themes;
using FMDownloaderSDK;
using VideoDownloader.Model;
using VideoDownloader.Model.History;
using VideoDownloader.Properties;
using VideoDownloader.Settings;

namespace VideoDownloader.ViewModels
{
    internal class HistoryItemViewModel : ViewModelBase
    {
        private DelegateCommand _removeCommand;
        private DelegateCommand _playCommand;
        private DelegateCommand _showInFolderCommand;
        private DelegateCommand _showInBrowserCommand;
        /// <summary>
        /// The wrapped record; the constructor guarantees it is not null, and every data property
        /// reads through it.
        /// </summary>
        private readonly HistoryItem _historyItem;
        private Bitmap _siteIcon;
        private BitmapSource _thumbnail;
        private ImageSource _wpfThumbnail;
        private bool _selected;

        public HistoryItemViewModel(HistoryItem historyItem)
        {
            if (null == historyItem)
                throw new ArgumentNullException("historyItem");
            _historyItem = historyItem;

            // Both images are worked out before the settings subscription, so the properties hold
            // their first values before any save notification can arrive.
            UpdateThumbnails();
            UserSettings.Instance.SettingsSaved += OnUserSettingsSaved;
        }

        #region Command handlers

        private void RemoveExecute()
        {
            // This method changes no list itself; HistoryViewModel removes the row in its handler
            // for History's RemoveEvent.
            History.Instance.Remove(_historyItem);
        }

        /// <summary>
        /// Opens the downloaded file with its associated program through the shell. A blank path
        /// does nothing, and a path that no longer exists shows the no-file message instead of
        /// trying to launch.
        /// </summary>
        private void PlayExecute()
        {
            var filePath = _historyItem.OutputPath;

            if (string.IsNullOrWhiteSpace(filePath)) return;
            if (File.Exists(filePath))
            {
                try
                {
                    Process.Start(filePath);
                }
                catch (Win32Exception)
                {
                    // Process.Start raises Win32Exception for shell errors such as a file type
                    // with no associated program, so the user is offered an open-with dialog; any
                    // other exception only shows the opening-error message.
                    OpenAsDialog.ShowDialog(filePath);
                }
                catch (Exception)
                {
                    DravotoDialog.Show(DravotoCommon.MsgTitleOpeningError, DravotoCommon.MsgTextOpeningError);
                }
            }
            else
            {
                DravotoDialog.Show(DravotoCommon.MsgTitleNoFile, DravotoCommon.MsgTextNoFile);
            }
        }

        /// <summary>
        /// Picks the Explorer argument from what the path names. An existing file gets "/select,
        /// \"&lt;full path&gt;\"", so Explorer opens the parent folder with the file highlighted.
        /// An existing directory is opened as is. Otherwise the parent directory is opened if it
        /// exists. If none of these holds, nothing is launched, and any exception is swallowed.
        /// </summary>
        private void ShowInFolderExecute()
        {
            var outputPath = _historyItem.OutputPath;

            try
            {
                string explorerArguments = null;
                if (File.Exists(outputPath))
                {
                    // The quotes keep a path with spaces as one argument, for example /select,
                    // "C:\My Videos\a.mp4".
                    explorerArguments = "/select, \"" + Path.GetFullPath(outputPath) + "\"";
                }
                else if (Directory.Exists(outputPath))
                {
                    explorerArguments = outputPath;
                }
                else
                {
                    // For a root or null path GetDirectoryName returns null, which
                    // Directory.Exists reports as missing, so no argument is set.
                    var directoryPath = Path.GetDirectoryName(outputPath);
                    if (Directory.Exists(directoryPath))
                    {
                        explorerArguments = directoryPath;
                    }
                }

                if (!string.IsNullOrEmpty(explorerArguments))
                    Process.Start("explorer.exe", explorerArguments);
            }
            catch
            {}
        }

        /// <summary>
        /// Passes the page URL to the shell, which opens it in the default browser; a blank URL
        /// does nothing and launch errors are ignored.
        /// </summary>
        private void ShowInBrowserExecute()
        {
            string url = _historyItem.Url;
            if (string.IsNullOrWhiteSpace(url))
                return;

            try
            {
                Process.Start(url);
            }
            catch
            {}
        }

        /// <summary>
        /// Works the same way as ShowInBrowserExecute, but for AnotherUrl; HistoryViewModel shows
        /// its button only when that URL is non-empty.
        /// </summary>
        private void ShowPlaylistInBrowserExecute()
        {
            string url = _historyItem.AnotherUrl;
            if (string.IsNullOrWhiteSpace(url))
                return;

            try
            {
                Process.Start(url);
            }
            catch
            {}
        }

        #endregion
        
        private void UpdateThumbnails()
        {
            // && binds tighter than ||, so the thumbnail is cleared when the item is adult with
            // hiding on, or when the record has no thumbnail. Example: an adult item with hiding
            // on gets a null Thumbnail and the privateVideo icon; turning hiding off and saving
            // restores both.
            if (IsAdult && UserSettings.Instance.HideAdultThumbs || null == _historyItem.Thumbnail)
            {
                Thumbnail = null;
            }
            else
            {
                    Thumbnail = _historyItem.Thumbnail;
            }

            // Hidden adult items also lose their site icon, so the row gives no hint of which site
            // the video came from.
            if (IsAdult && UserSettings.Instance.HideAdultThumbs)
                SiteIcon = Resources.privateVideo;
            else 
                SiteIcon = SiteIDExtensions.GetSiteThumbnail(_historyItem.SiteId); 
        }

        #region Event handlers

        private void OnUserSettingsSaved(object sender, EventArgs e)
        {
            // Runs after every settings save, not only when the hide flag changed; the setters
            // skip the notification when the same image object comes back.
            UpdateThumbnails();
        }

        #endregion

        #region Properties

        public string Title
        {
            get { return _historyItem.Title; }
        }

        public string Url
        {
            get { return _historyItem.Url; }
        }

        public DateTime Time
        {
            get { return _historyItem.Time; }
        }

        public BitmapSource Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                // The check compares references, so a different but equal image still raises
                // PropertyChanged.
                if (value == _thumbnail) return;
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        public ImageSource WpfThumbnail
        {
            get
            {
                return _wpfThumbnail;
            }
            set
            {
                if (value == _wpfThumbnail)
                    return;

                _wpfThumbnail = value;
                OnPropertyChanged("WpfThumbnail");
            }
        }

        public HistoryItem HistoryItem
        {
            get { return _historyItem; }
        }

        public SiteID SiteId
        {
            get
            {
                return _historyItem.SiteId;
            }
        }

        public TimeSpan Duration
        {
            get { return _historyItem.Duration; }
        }

        public double Size
        {
            get { return _historyItem.Size; }
        }

        public Bitmap SiteIcon
        {
            get { return _siteIcon; }
            set
            {
                if (value == _siteIcon) return;
                _siteIcon = value;
                OnPropertyChanged("SiteIcon");
            }
        }

        /// <summary>
        /// HistoryViewModel sets this to follow both its focused item and its selection collection,
        /// so it may be true for several rows at once.
        /// </summary>
        public bool IsSelected
        {
            get { return _selected; }
            set
            {
                if (value == _selected) return;
                _selected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsAdult
        {
            get
            {
                return _historyItem.IsAdult;
            }
        }
        #endregion

        #region Commands

        public ICommand RemoveCommand
        {
            get
            {
                // The command is built on first access and then cached, so bindings always get the
                // same instance.
                if (null == _removeCommand)
                    _removeCommand = new DelegateCommand(RemoveExecute);

                return _removeCommand;
            }
        }

        public ICommand PlayCommand
        {
            get
            {
                if (null == _playCommand)
                    _playCommand = new DelegateCommand(PlayExecute);

                return _playCommand;
            }
        }

        public ICommand ShowInFolderCommand
        {
            get
            {
                if (null == _showInFolderCommand)
                    _showInFolderCommand = new DelegateCommand(ShowInFolderExecute);

                return _showInFolderCommand;
            }
        }

        public ICommand ShowInBrowserCommand
        {

            get
            {
                if (null == _showInBrowserCommand)
                    _showInBrowserCommand = new DelegateCommand(ShowInBrowserExecute);

                return _showInBrowserCommand;
            }
        }

        private ICommand _showPlaylistInBrowserCommand;
        public ICommand ShowPlaylistInBrowserCommand
        {
            get
            {
                // Same lazy caching as the other commands, written with the null-coalescing
                // operator.
                return _showPlaylistInBrowserCommand ?? (_showPlaylistInBrowserCommand = new DelegateCommand(ShowPlaylistInBrowserExecute));
            }
        }
        #endregion
    }
}

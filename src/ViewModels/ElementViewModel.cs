/*
 * Shared base for items in the download list. It holds the display data bound by the view, such as
 * title, URL, duration, site icon, cover and error, and it declares the queue, state and
 * persistence contract that derived tasks implement. Setters raise change notifications, including
 * for dependent read-only properties such as TaskSite, Cover and ErrorMessage. The queue events
 * are raised through protected helpers so derived classes can report completion and readiness.
 * Optional operations throw NotSupportedException until a derived class overrides them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Input;
using Common.Commands;
using Common.ViewModels;
using FMDownloaderSDK;
using NLog;
using VideoDownloader.Model;
using VideoDownloader.Model.Automation;
using VideoDownloader.Model.CustomEventArgs;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Errors;
using VideoDownloader.Model.Subtasks;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Persistent;
using VideoDownloader.Properties;
using VideoDownloader.Settings;
using VideoDownloader.Tools;

namespace VideoDownloader.ViewModels
{
    public abstract class ElementViewModel : ViewModelBase, ITaskViewModel, IQueueItem, IStatefulProcess, IPlayable, IWaitable, IMultipleActions, IQueueItemCompleted, IPersistable, IPausable
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private string _title = string.Empty;
        private string _url = string.Empty;
        private TimeSpan _duration;
        private FMDownloaderSDK.SiteID _siteID;
        private CoverType _coverType;
        protected Bitmap _cover;
        private Bitmap _originalSizeCover;
        private DelegateCommand _copyUrlCommand;
        private bool _isSiteIconShowed;
        private bool _isAdult;
        private State _state;
        private IError _error;

        protected ElementViewModel() {}

        public abstract void Subscribe(ISubscriber viewModel);

        public abstract void Start(object parameters);

        public abstract void Stop();

        /// <summary>
        /// Saves the cover under a random file name in the persistent folder and returns that path.
        /// New names are drawn until none of them clashes with an existing file. If saving fails, a
        /// warning is logged and an empty string is returned instead of a path.
        /// </summary>
        protected static string SaveCover(Bitmap cover)
        {
            if (!Directory.Exists(UserSettings.DefaultPersistentPath))
            {
                Directory.CreateDirectory(UserSettings.DefaultPersistentPath);
            }
            string randomFileName = Path.GetRandomFileName();
            string path = Path.Combine(UserSettings.DefaultPersistentPath, randomFileName);
            while (File.Exists(path))
            {
                randomFileName = Path.GetRandomFileName();
                path = Path.Combine(UserSettings.DefaultPersistentPath, randomFileName);
            }
            try
            {
                cover.Save(path);
            }
            catch(Exception)
            {
                _logger.Warn("Thumbnail image for persistent task not saved");
                path = string.Empty;
            }
            return path;
        }

        public ViewModelBase Parent { get; set; }

        public abstract TaskAction CurrentAction { get; set; }

        /// <summary>
        /// A null value is stored as an empty string, so Title is never null.
        /// </summary>
        public string Title
        {
            get { return _title; }
            protected set
            {
                if (_title == value) return;
                _title = value ?? string.Empty;
                OnPropertyChanged("Title");
            }
        }

        public TimeSpan Duration
        {
            get { return _duration; }
            protected set
            {
                if (_duration == value) return;
                _duration = value;
                OnPropertyChanged("Duration");
            }
        }

        /// <summary>
        /// Computed from SiteID each time it is read. The SiteID setter raises a change for this
        /// property too.
        /// </summary>
        public Bitmap TaskSite
        {
            get { return SiteID.GetSiteThumbnail(); }
        }

        public FMDownloaderSDK.SiteID SiteID
        {
            get
            {
                return _siteID;
            }
            set
            {
                _siteID = value;
                OnPropertyChanged("SiteID");
                OnPropertyChanged("TaskSite");
            }
        }

        /// <summary>
        /// A null value is stored as an empty string, which keeps CopyUrlExecute from passing null
        /// to the clipboard.
        /// </summary>
        public string URL
        {
            get { return _url; }
            protected set
            {
                if (_url == value) return;
                _url = value ?? string.Empty;
                OnPropertyChanged("URL");
            }
        }

        public abstract int SpeedLimit { set; }

        /// <summary>
        /// The stored cover is returned only for CoverType.Default; any other cover type shows the
        /// built-in safe_preview image. The setter still stores the bitmap whatever the type.
        /// </summary>
        public Bitmap Cover
        {
            get
            {
                if(CoverType == CoverType.Default)
                {
                    return _cover; 
                }
                return Resources.safe_preview;
            }
            set
            {
                if (_cover == value) return;
                _cover = value;
                OnPropertyChanged("Cover");
            }
        }

        public Bitmap OriginalSizeCover
        {
            get { return _originalSizeCover; }
            set
            {
                if (_originalSizeCover == value) return;
                _originalSizeCover = value;
                OnPropertyChanged("OriginalSizeCover");
            }

        }

        public Guid StatisticsTaskId { get; set; }

        public ICommand RemoveCommand { get; set; }

        public ICommand RemoveSelectedCommand { get; set; }

        public ICommand RemoveAllCommand { get; set; }

        public ICommand CopyUrlCommand
        {
            get
            {
                if (_copyUrlCommand == null)
                {
                    _copyUrlCommand = new DelegateCommand(CopyUrlExecute);
                }
                return _copyUrlCommand;
            }
        }

        private void CopyUrlExecute()
        {
            System.Windows.Clipboard.SetText(_url);
        }

        #region events

        /// <summary>
        /// The base class throws NotSupportedException, so only derived items that override this
        /// support restart.
        /// </summary>
        public virtual void Restart()
        {
            throw new NotSupportedException();
        }

        public abstract void StartAndQueue();

        public event StateChangedEventHandler StateChanged;

        public event CompletedEventHandler Completed;

        /// <summary>
        /// The handler is copied to a local first, so if it is removed between the null check and
        /// the call, no null reference is thrown.
        /// </summary>
        public void OnCompleted(CompletedEventArgs e)
        {
            var onCompleted = Completed;
            if (onCompleted != null)
            {
                onCompleted(this, e);
            }
        }

        /// <summary>
        /// Derived classes override this. The base getter returns the field, and the base setter
        /// ignores assignments.
        /// </summary>
        public virtual State State
        {
            get { return _state; }
            set { }
        }

        /// <summary>
        /// Also raises a change for ErrorMessage, because that text is derived from Error.
        /// </summary>
        public IError Error
        {
            get { return _error; }
            protected set
            {
                if (_error == value) return;
                _error = value;
                OnPropertyChanged("Error");
                OnPropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// With no error this is an empty string; otherwise it is the description of the error's
        /// message category.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                if (Error == null) return string.Empty;
                return Error.GetMessageCategory().GetDescription();
            }
        }

        public virtual void Wait()
        {
            throw new NotSupportedException();
        }

        public virtual int Continue(int count)
        {
            throw new NotSupportedException();
        }

        public event ActionChangedEventHandler ActionChanged;

        public event QueueItemCompletedEventHandler QueueItemCompleted;

        /// <summary>
        /// The caller's sender is passed through rather than this, so a wrapping item can report on
        /// behalf of another item.
        /// </summary>
        protected void OnQueueItemCompleted(object sender, EventArgs e)
        {
            QueueItemCompletedEventHandler handler = QueueItemCompleted;
            if (handler != null) handler(sender, e);
        }

        public event QueueItemReadyToStartEventHandler QueueItemReadyToStart;

        protected void OnQueueItemReadyToStart(object sender, EventArgs e)
        {
            QueueItemReadyToStartEventHandler handler = QueueItemReadyToStart;
            if (handler != null) handler(sender, e);
        }
        #endregion

        #region implementation of IMultipleActions
        
        public abstract ITask Task { get; }

        #endregion
        #region implementation of IStatefulProcess

        public abstract bool IsFailed { get; }

        public abstract bool IsFinished { get; }

        public abstract bool IsWorking { get; }

        public abstract bool IsPaused { get; }

        public abstract bool IsDownloading { get; }

        #endregion

        public bool IsAdult
        {
            get { return _isAdult; }
            protected set
            {
                _isAdult = value;
                OnPropertyChanged("IsAdult");
            }
        }

        /// <summary>
        /// Also raises a change for Cover, because the Cover getter depends on the cover type.
        /// </summary>
        public CoverType CoverType
        {
            get
            {
                return _coverType;
            }
            set
            {
                _coverType = value;
                OnPropertyChanged("CoverType");
                OnPropertyChanged("Cover");
            }
        }

        /// <summary>
        /// By default an item counts as one working task; items that group several tasks can
        /// override this.
        /// </summary>
        public virtual int WorkingTasksCount
        {
            get { return 1; }
        }

        public abstract IPersistentTask CreatePersistentTask(int queuePosition);

        public abstract void Pause();

        public abstract void Resume();

        public bool IsSiteIconShowed
        {
            get
            {
                return _isSiteIconShowed;
            }
            set
            {
                _isSiteIconShowed = value;
                OnPropertyChanged("IsSiteIconShowed");
            }
        }

    }
}

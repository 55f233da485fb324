/*
 * Runs a playlist as a single ElementViewModel in the download queue: the constructor builds one
 * TaskViewModel per selected video, and _current steps through them in order. Start either
 * continues the subtask at _current or calls StartNext. Each subtask's Completed event records the
 * first error and calls StartNext, which, after the last subtask, marks the playlist finished,
 * frees its queue slot and raises Completed. Speed limit, action, pause and persistence go to the
 * subtask at _current through Running, which becomes null once the playlist is stopped or
 * finished. Covers are loaded on a pool thread and posted back to the creating thread's context.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Common.Commands;
using Common.Tools;
using FMDownloaderSDK;
using VideoDownloader.CustomControls;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.CustomEventArgs;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Persistent;
using VideoDownloader.TaskManagers;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// List item of a playlist: one task per chosen video, run one after another while the
    /// playlist holds a single slot of the download queue.
    /// </summary>
    public class PlaylistViewModel : ElementViewModel
    {
        private readonly PlaylistSelectionResult _result;
        /// <summary>
        /// Filled only in the constructor, in the order of result.SelectedVideos, which is also the
        /// run order.
        /// </summary>
        private readonly ObservableCollection<TaskViewModel> _subtasks = new ObservableCollection<TaskViewModel>();
        /// <summary>
        /// Captured on the creating thread so the thumbnail is set there; when it is null, Post
        /// runs the action on the calling thread.
        /// </summary>
        private readonly SynchronizationContext _context;
        private MultiImageThumbnailViewModel _thumbnail;
        private DelegateCommand _openFolderCommand;
        private DelegateCommand _pauseCommand;
        private DelegateCommand _resumeCommand;
        // Index of the subtask that runs (or is paused); -1 before the start.
        private int _current = -1;
        /// <summary>
        /// Kept so that each subtask started later gets the current limit, not only the one running
        /// when the limit was set.
        /// </summary>
        private int _speedLimit;
        /// <summary>
        /// _isStopped and _isFinished are both terminal: once either is set, Running is null and
        /// WorkingTasksCount is 0.
        /// </summary>
        private bool _isStopped;
        private bool _isFinished;

        public PlaylistViewModel(PlaylistSelectionResult result)
        {
            _result = result;
            _context = SynchronizationContext.Current;
            AbstractInfo info = result.AbstractVideoInfo;
            Title = info.m_title;
            URL = info.m_url;
            SiteID = (SiteID)info.m_siteID;
            IsAdult = info.m_isAdult;
            foreach (SingleVideoInfo video in result.SelectedVideos)
            {
                // Subtasks are created with a null cover.
                var subtask = new TaskViewModel(CreateParameters(video), null);
                // Completed drives the sequence; PropertyChanged only forwards State changes.
                subtask.Completed += SubtaskCompleted;
                subtask.PropertyChanged += SubtaskPropertyChanged;
                _subtasks.Add(subtask);
            }
            // Videos without a thumbnail URL are skipped; the list is built here on the creating
            // thread, before the background work starts.
            var urls = result.SelectedVideos.Select(video => video.m_thumbnailUrl).Where(url => !string.IsNullOrEmpty(url)).ToList();
            // The thumbnail object is constructed on a pool thread, and only the assignment is
            // posted back, so its change notice is raised on the creating thread when that thread
            // has a context.
            ThreadPool.QueueUserWorkItem(state =>
            {
                var thumbnail = new MultiImageThumbnailViewModel(urls);
                Post(() => Thumbnail = thumbnail);
            });
        }

        public ObservableCollection<TaskViewModel> Subtasks
        {
            get { return _subtasks; }
        }

        /// <summary>
        /// Null until the covers are loaded.
        /// </summary>
        public MultiImageThumbnailViewModel Thumbnail
        {
            get { return _thumbnail; }
            private set
            {
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        public int FailedCount
        {
            // Counted fresh on every read; SubtaskCompleted raises its change notice.
            get { return _subtasks.Count(subtask => subtask.IsFailed); }
        }

        public ICommand OpenFolderCommand
        {
            get
            {
                // Enabled only while the output folder exists.
                return _openFolderCommand ?? (_openFolderCommand =
                    new DelegateCommand(() => Process.Start(_result.OutputFolder), () => Directory.Exists(_result.OutputFolder)));
            }
        }

        public ICommand PauseCommand
        {
            get { return _pauseCommand ?? (_pauseCommand = new DelegateCommand(Pause)); }
        }

        public ICommand ResumeCommand
        {
            get { return _resumeCommand ?? (_resumeCommand = new DelegateCommand(Resume)); }
        }

        public override int WorkingTasksCount
        {
            // Counts subtasks neither finished nor failed, including those not started yet; for
            // example 5 subtasks with 2 completed and 1 failed give 2.
            get { return _isFinished || _isStopped ? 0 : _subtasks.Count(subtask => !subtask.IsFinished && !subtask.IsFailed); }
        }

        public override State State
        {
            // Stopped wins over finished; a finished playlist reads Failed when Error holds a
            // subtask's failure. Before the first start it reads Queued, and afterwards it mirrors
            // the running subtask.
            get
            {
                if (_isStopped) return State.Stopped;
                if (_isFinished) return Error == null ? State.Completed : State.Failed;
                TaskViewModel running = Running;
                return running == null ? State.Queued : running.State;
            }
        }

        public override bool IsFailed
        {
            get { return State == State.Failed; }
        }

        public override bool IsFinished
        {
            get { return _isFinished; }
        }

        public override bool IsWorking
        {
            get { return State == State.Downloading || State == State.Converting; }
        }

        public override bool IsPaused
        {
            get { return State == State.Paused; }
        }

        public override bool IsDownloading
        {
            get { return State == State.Downloading; }
        }

        public override ITask Task
        {
            // Null before the start and after a stop or finish.
            get { return Running == null ? null : Running.Task; }
        }

        public override TaskAction CurrentAction
        {
            // Before the start this reports the action chosen in the dialog, and a value set then
            // is dropped.
            get { return Running == null ? _result.SelectedAction : Running.CurrentAction; }
            set
            {
                if (Running != null) Running.CurrentAction = value;
            }
        }

        public override int SpeedLimit
        {
            set
            {
                _speedLimit = value;
                if (Running != null) Running.SpeedLimit = value;
            }
        }

        /// <summary>
        /// Called by the download manager when a slot is free: continues the paused subtask, or
        /// starts the first one.
        /// </summary>
        public override void Start(object parameters)
        {
            // A paused subtask is still Running, so a resume continues it with the current speed
            // limit instead of moving on.
            if (Running != null)
            {
                Running.SpeedLimit = _speedLimit;
                Running.Start(parameters);
                return;
            }
            StartNext();
        }

        public override void StartAndQueue()
        {
            DownloadManager.Instance.Enqueue(this);
        }

        public override void Stop()
        {
            TaskViewModel running = Running;
            // Does nothing if the playlist is already stopped or finished.
            if (_isFinished || _isStopped) return;
            // Set before the subtask is stopped, so SubtaskCompleted won't start the next one.
            _isStopped = true;
            if (running != null) running.Stop();
            NotifyState();
            OnQueueItemCompleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Pauses the running subtask and frees the playlist's queue slot.
        /// </summary>
        public override void Pause()
        {
            // Before the first start, or after a stop or finish, there is nothing to pause.
            if (Running == null) return;
            Running.Pause();
            // Frees the queue slot while _current stays on the paused subtask.
            OnQueueItemCompleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Asks the queue for a slot again; Start then continues the paused subtask.
        /// </summary>
        public override void Resume()
        {
            // Uses the playlist's State, which mirrors the running subtask.
            if (IsPaused)
            {
                OnQueueItemReadyToStart(this, EventArgs.Empty);
            }
        }

        public override IPersistentTask CreatePersistentTask(int queuePosition)
        {
            // Saves only the running subtask, with the playlist's queue position; returns null
            // before the start or after a stop or finish.
            return Running == null ? null : Running.CreatePersistentTask(queuePosition);
        }

        public override void Subscribe(ISubscriber viewModel)
        {
            viewModel.SubscribeToTaskViewModels(this);
        }

        /// <summary>
        /// The link the playlist quality picks among the video's qualities.
        /// </summary>
        internal static Link PickLink(SingleVideoInfo video, PlaylistQuality quality)
        {
            // Each quality of the video becomes a Link carrying the video's duration, and the
            // PlaylistQuality picks one of them.
            return quality.PickLink(video.m_qualities.Select(info => new Link(info, video.m_duration)).ToList());
        }


        private TaskViewModel Running
        {
            // _current is -1 until StartNext moves it, and the terminal flags hide it; otherwise
            // it indexes _subtasks.
            get { return _isFinished || _isStopped || _current < 0 ? null : _subtasks[_current]; }
        }

        private TaskParameters CreateParameters(SingleVideoInfo video)
        {
            // Each video is set up as if its own dialog had chosen the playlist's link, folder,
            // action and conversion.
            VideoSelectionResult selection = VideoSelectionResult.WithoutDialog(video, PickLink(video, _result.SelectedQuality),
                _result.OutputFolder, _result.SelectedAction, _result.Conversion);
            return TaskParametersFactory.FromVideoSelectionResult(selection, new TaskInfo(selection, false));
        }

        private void StartNext()
        {
            // With 3 subtasks, _current goes -1, 0, 1, 2; the call after the third ends sees 3 < 3
            // as false and finishes the playlist.
            if (_current + 1 < _subtasks.Count)
            {
                _current++;
                Running.SpeedLimit = _speedLimit;
                Running.Start(null);
                NotifyState();
                return;
            }
            // Set before the notices so State already reads Completed or Failed; the queue slot is
            // freed before Completed is raised with the first error and the output folder.
            _isFinished = true;
            NotifyState();
            OnQueueItemCompleted(this, EventArgs.Empty);
            OnCompleted(new CompletedEventArgs(Error, _result.OutputFolder));
        }

        /// <summary>
        /// The first failure becomes the playlist's error; the next subtask starts either way.
        /// </summary>
        private void SubtaskCompleted(object sender, CompletedEventArgs e)
        {
            if (!e.IsSuccess && Error == null)
            {
                Error = e.Error;
            }
            // Raised after each subtask ends, whether it succeeded or not.
            OnPropertyChanged("FailedCount");
            // After Stop the sequence halts here.
            if (!_isFinished && !_isStopped)
            {
                StartNext();
            }
        }

        private void SubtaskPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only State is forwarded, and NotifyState raises every flag derived from it.
            if (e.PropertyName == "State")
            {
                NotifyState();
            }
        }

        private void NotifyState()
        {
            OnPropertyChanged("State");
            OnPropertyChanged("IsFailed");
            OnPropertyChanged("IsFinished");
            OnPropertyChanged("IsWorking");
            OnPropertyChanged("IsPaused");
            OnPropertyChanged("IsDownloading");
            OnPropertyChanged("WorkingTasksCount");
        }

        private void Post(Action action)
        {
            if (_context != null) _context.Post(_ => action(), null);
            else action();
        }
    }
}

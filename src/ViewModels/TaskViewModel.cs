/*
 * Wraps one VideoTask built from the task parameters and exposes its state, progress, speed and
 * output path to the list. The VideoTask's ProgressChanged and StateChanged events are handled on
 * whatever thread raises them and re-posted to the SynchronizationContext captured in the
 * constructor. The change notices and Completed therefore reach the creating thread when it has a
 * context. Start, Pause, Resume and Stop tie the task to DownloadManager's queue: Pause and Stop
 * free the slot, Resume asks for one again, and a Completed or Failed state frees the slot and
 * raises Completed. PlaylistViewModel uses this type for each video of a playlist.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Input;
using Common.Commands;
using FMDownloaderSDK;
using VideoDownloader.Model.CustomEventArgs;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Errors;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Persistent;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// List item of one video download; wraps a VideoTask and hands its events back to the thread
    /// that created the item.
    /// </summary>
    public class TaskViewModel : ElementViewModel
    {
        private readonly VideoTask _task;
        private readonly SynchronizationContext _context;
        private DelegateCommand _pauseCommand;
        private DelegateCommand _resumeCommand;
        private DelegateCommand _openFolderCommand;
        private DelegateCommand _playCommand;

        public TaskViewModel(ITaskParameter parameters, Bitmap cover)
        {
            _context = SynchronizationContext.Current;
            // The cast needs the concrete TaskParameters; any other ITaskParameter throws
            // InvalidCastException.
            _task = new VideoTask((TaskParameters)parameters);
            TaskInfo info = parameters.Info;
            Title = info.Title;
            URL = info.Url;
            Duration = info.Duration;
            IsAdult = info.IsAdult;
            // info.SiteID is parsed as a SiteID name or number, and an unknown name throws
            // ArgumentException.
            SiteID = (SiteID)Enum.Parse(typeof(SiteID), info.SiteID);
            Cover = cover;
            // Adult covers are swapped for the safe preview while the setting hides adult
            // thumbnails.
            if (IsAdult && UserSettings.Instance.HideAdultThumbs)
            {
                CoverType = CoverType.SafePreview;
            }
            // Subscribed last, after every field is set.
            _task.ProgressChanged += TaskProgressChanged;
            _task.StateChanged += TaskStateChanged;
        }

        public override ITask Task
        {
            get { return _task; }
        }

        public override TaskAction CurrentAction
        {
            get { return _task.CurrentAction; }
            set { _task.CurrentAction = value; }
        }

        public override State State
        {
            get { return _task.State; }
        }

        public override int SpeedLimit
        {
            set { _task.SpeedLimit = value; }
        }

        /// <summary>
        /// 0..100 of the download.
        /// </summary>
        public double Progress
        {
            // For example, 25 MB of 100 MB gives 25.0; an unknown total of 0 or less reads as 0.
            get { return _task.TotalBytes > 0 ? _task.DownloadedBytes * 100.0 / _task.TotalBytes : 0; }
        }

        public string Speed
        {
            get
            {
                double speed = _task.Speed;
                // Speed is in bytes per second: 1,572,864 shows as 1.5 MB/s and 512,000 as 500
                // KB/s.
                return speed >= 1024 * 1024
                    ? string.Format("{0:0.0} MB/s", speed / (1024 * 1024))
                    : string.Format("{0:0} KB/s", speed / 1024);
            }
        }

        /// <summary>
        /// TimeSpan.MaxValue while the speed is unknown.
        /// </summary>
        public TimeSpan EstimatedTime
        {
            get
            {
                double speed = _task.Speed;
                if (speed <= 0 || _task.TotalBytes <= 0) return TimeSpan.MaxValue;
                // Remaining bytes divided by the current speed: 50 MB left at 1 MB/s gives 50
                // seconds.
                return TimeSpan.FromSeconds((_task.TotalBytes - _task.DownloadedBytes) / speed);
            }
        }

        public string OutputPath
        {
            get { return _task.OutputPath; }
        }

        public override bool IsFailed
        {
            get { return State == State.Failed; }
        }

        public override bool IsFinished
        {
            get { return State == State.Completed; }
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

        public ICommand PauseCommand
        {
            get { return _pauseCommand ?? (_pauseCommand = new DelegateCommand(Pause)); }
        }

        public ICommand ResumeCommand
        {
            get { return _resumeCommand ?? (_resumeCommand = new DelegateCommand(Resume)); }
        }

        public ICommand OpenFolderCommand
        {
            get
            {
                return _openFolderCommand ?? (_openFolderCommand =
                    new DelegateCommand(() => Process.Start("explorer.exe", "/select,\"" + OutputPath + "\"")));
            }
        }

        public ICommand PlayCommand
        {
            get { return _playCommand ?? (_playCommand = new DelegateCommand(() => Process.Start(OutputPath))); }
        }

        /// <summary>
        /// Called by the download manager when a slot is free.
        /// </summary>
        public override void Start(object parameters)
        {
            // A restart clears the last error before the task runs again.
            Error = null;
            _task.Start();
        }

        public override void StartAndQueue()
        {
            DownloadManager.Instance.Enqueue(this);
        }

        public override void Stop()
        {
            _task.Stop();
            OnQueueItemCompleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps the temp files and frees the queue slot.
        /// </summary>
        public override void Pause()
        {
            _task.Pause();
            OnQueueItemCompleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Asks the queue to run a paused task again; it continues from its temp file.
        /// </summary>
        public override void Resume()
        {
            if (State == State.Paused)
            {
                OnQueueItemReadyToStart(this, EventArgs.Empty);
            }
        }

        public override IPersistentTask CreatePersistentTask(int queuePosition)
        {
            // The queue position is stored with the task so a restored entry can go back to the
            // same place.
            return new PersistentTask(Task, SaveCover(_cover), queuePosition);
        }

        public override void Subscribe(ISubscriber viewModel)
        {
            viewModel.SubscribeToTaskViewModels(this);
        }

        private void TaskProgressChanged(object sender, EventArgs e)
        {
            // The notices are posted from the task's thread, and the bound properties are read
            // again when the posted action runs.
            Post(() =>
            {
                OnPropertyChanged("Progress");
                OnPropertyChanged("Speed");
                OnPropertyChanged("EstimatedTime");
            });
        }

        private void TaskStateChanged(object sender, EventArgs e)
        {
            // State, error and path are read now, on the event's thread, so the posted action uses
            // the values of this change even if the task moves on before it runs.
            State state = _task.State;
            IError error = _task.Error;
            string outputPath = _task.OutputPath;
            Post(() =>
            {
                OnPropertyChanged("State");
                OnPropertyChanged("IsFailed");
                OnPropertyChanged("IsFinished");
                OnPropertyChanged("IsWorking");
                OnPropertyChanged("IsPaused");
                OnPropertyChanged("IsDownloading");
                OnPropertyChanged("CurrentAction");
                // Only the end states free the queue slot and raise Completed; Paused and Stopped
                // do not.
                if (state == State.Completed || state == State.Failed)
                {
                    Error = error;
                    OnPropertyChanged("OutputPath");
                    // The queue slot is freed before Completed is raised.
                    OnQueueItemCompleted(this, EventArgs.Empty);
                    OnCompleted(new CompletedEventArgs(error, outputPath));
                }
            });
        }

        private void Post(Action action)
        {
            // Without a context the notices are raised directly on the task's thread.
            if (_context != null) _context.Post(_ => action(), null);
            else action();
        }
    }
}

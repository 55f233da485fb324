/*
 * Contract for a task view model. It combines the queueing, state, playback, waiting, pause,
 * completion and persistence interfaces, and adds status flags, task identity, site and display
 * data, remove commands and a parent view model.
 */
using System;
using FMDownloaderSDK;
using Common.ViewModels;
using System.Windows.Input;

using VideoDownloader.Model;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Model.Enums;
using VideoDownloader.Persistent;
using VideoDownloader.Model.Subtasks;

namespace VideoDownloader.ViewModels
{
    public interface ITaskViewModel : IQueueItem, IStatefulProcess, IPlayable, IWaitable, IMultipleActions,
        IQueueItemCompleted, IPersistable, IPausable
    {
        /// <summary>
        /// The new modifier makes this write-only SpeedLimit hide any inherited SpeedLimit for
        /// callers typed as ITaskViewModel.
        /// </summary>
        new int SpeedLimit { set; }

        bool IsFailed { get; }
        bool IsFinished { get; }
        bool IsWorking { get; }
        bool IsPaused { get; }
        bool IsDownloading { get; }

        bool IsAdult { get; }
        CoverType CoverType { get; set; }
        bool IsSiteIconShowed { get; set; }
        void StartAndQueue();

        ITask Task { get; }

        Guid StatisticsTaskId { get; set; }
        SiteID SiteID { get; set; }

        System.Drawing.Bitmap TaskSite { get; }
        string URL { get; }
        string Title { get; }

        ICommand RemoveCommand { get; set; }
        ICommand RemoveSelectedCommand { get; set; }
        ICommand RemoveAllCommand { get; set; }

        ViewModelBase Parent { get; set; }

        void Subscribe(ISubscriber viewModel);
    }
}

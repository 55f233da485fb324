/*
 * Keeps a first-in, first-out queue of IQueueItem objects and decides which of them run. Items
 * come in through Enqueue or by raising QueueItemReadyToStart, and leave through Remove or by
 * raising QueueItemCompleted; both exits end in Release, which frees a running slot so
 * StartWaiting can move the oldest waiting items into the running list and call Start on them.
 * Each time the running set or the speed changes, ApplySpeedLimit gives every running item an
 * equal share of the total. The rest turns the limits into text and lists for the settings view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Services;

namespace VideoDownloader.TaskManagers
{
    /// <summary>
    /// Runs the queue: at most MaxDownloads items work at once, the others wait in the order they
    /// came; MaxSpeed is split evenly over the running items. Items end on worker threads, so all
    /// queue state is kept under one lock.
    /// </summary>
    public class DownloadManager
    {
        private const int DefaultMaxDownloads = 3;
        private const int MaxDownloadsChoice = 10;

        private static readonly DownloadManager _instance = new DownloadManager();

        /// <summary>
        /// Guards _waiting, _running and _maxDownloads; Release, StartWaiting and ApplySpeedLimit
        /// take no lock themselves and are only called with it held.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Items wait here oldest first, and StartWaiting always takes index 0. An item is never in
        /// both lists, since Enqueue refuses one already in either and StartWaiting moves it from
        /// one to the other.
        /// </summary>
        private readonly List<IQueueItem> _waiting = new List<IQueueItem>();
        private readonly List<IQueueItem> _running = new List<IQueueItem>();
        private readonly DynamicSpeedLimitList _speedList;
        private int _maxDownloads = DefaultMaxDownloads;

        private DownloadManager()
        {
            _speedList = new DynamicSpeedLimitList(DynamicSpeedLimitList.SpeedUnlimitedString);
            // Changes in the speed list are passed on as SpeedCollectionChanged; the handler is
            // copied to a local first, so an unsubscribe between the null check and the call
            // cannot leave it null.
            _speedList.CollectionChanged += () =>
            {
                DynamicSpeedLimitList.CollectionChangedEventHandler handler = SpeedCollectionChanged;
                if (handler != null) handler();
            };
        }

        public static DownloadManager Instance
        {
            get { return _instance; }
        }

        public event DynamicSpeedLimitList.CollectionChangedEventHandler SpeedCollectionChanged;

        public event DynamicSpeedLimitList.CollectionChangedEventHandler DownloadsCountCollectionChanged;

        /// <summary>
        /// KB/s over all running items, 0 = unlimited.
        /// </summary>
        public int MaxSpeed
        {
            get { return _speedList.CurrentSpeedLimit; }
            set
            {
                // The converter gives -1 for text that is no number.
                if (value < 0) return;
                // The new total is shared out again at once over the items already running.
                _speedList.CurrentSpeedLimit = value;
                lock (_lock)
                {
                    ApplySpeedLimit();
                }
            }
        }

        public string MaxSpeedString
        {
            get { return _speedList.CurrentSpeedLimitString; }
            set { MaxSpeed = DynamicSpeedLimitList.StringToIntSpeedLimitsConverter(value); }
        }

        /// <summary>
        /// 0 = unlimited.
        /// </summary>
        public int MaxDownloads
        {
            get { return _maxDownloads; }
            set
            {
                lock (_lock)
                {
                    // Setting the same value again does nothing and raises no event.
                    if (_maxDownloads == value) return;
                    _maxDownloads = value;
                    // A higher limit starts waiting items at once; a lower one stops nothing, so
                    // the running items go on and no new one starts until their count drops under
                    // the limit. A limit of 0 starts every waiting item.
                    StartWaiting();
                }
                // Raised after the lock is left, so handlers do not run while the queue is locked.
                DynamicSpeedLimitList.CollectionChangedEventHandler handler = DownloadsCountCollectionChanged;
                if (handler != null) handler();
            }
        }

        public string MaxDownloadsString
        {
            get { return DynamicSpeedLimitList.IntToStringDownloadsLimitsConverter(MaxDownloads); }
            set { MaxDownloads = DynamicSpeedLimitList.StringToIntDownloadsLimitsConverter(value); }
        }

        public ObservableCollection<string> GetSpeedList()
        {
            return _speedList.GetList();
        }

        public ObservableCollection<string> GetSpeedList(string currentSpeed)
        {
            return _speedList.GetList(currentSpeed);
        }

        /// <summary>
        /// The unlimited text, then 1 to 10.
        /// </summary>
        public ObservableCollection<string> GetDownloadsCountList()
        {
            var result = new ObservableCollection<string> { DynamicSpeedLimitList.DownloadsUnlimitedString };
            for (int i = 1; i <= MaxDownloadsChoice; i++)
            {
                result.Add(i.ToString());
            }
            return result;
        }

        public bool IsMaxSpeedLimited()
        {
            return !_speedList.IsUnlimited();
        }

        public bool IsMaxDownloadsLimited()
        {
            return _maxDownloads != 0;
        }

        /// <summary>
        /// Starts the item now when a slot is free, else it waits for one. An item already queued
        /// or running is left where it is.
        /// </summary>
        public void Enqueue(IQueueItem item)
        {
            lock (_lock)
            {
                if (_running.Contains(item) || _waiting.Contains(item)) return;
                // Removing before adding keeps exactly one subscription of each handler when an
                // item that left the queue is enqueued again.
                item.QueueItemCompleted -= ItemCompleted;
                item.QueueItemCompleted += ItemCompleted;
                item.QueueItemReadyToStart -= ItemReadyToStart;
                item.QueueItemReadyToStart += ItemReadyToStart;
                _waiting.Add(item);
                StartWaiting();
            }
        }

        /// <summary>
        /// Forgets the item (it is not stopped here) and gives its slot to the next waiting one.
        /// </summary>
        public void Remove(IQueueItem item)
        {
            lock (_lock)
            {
                item.QueueItemCompleted -= ItemCompleted;
                item.QueueItemReadyToStart -= ItemReadyToStart;
                Release(item);
            }
        }

        private void ItemCompleted(object sender, EventArgs e)
        {
            lock (_lock)
            {
                Release((IQueueItem)sender);
            }
        }

        private void ItemReadyToStart(object sender, EventArgs e)
        {
            Enqueue((IQueueItem)sender);
        }

        private void Release(IQueueItem item)
        {
            // The item is dropped from whichever list holds it; only freeing a running slot starts
            // others, since removing a waiting item changes nothing that runs.
            _waiting.Remove(item);
            if (_running.Remove(item))
            {
                StartWaiting();
            }
        }

        private void StartWaiting()
        {
            // For example, with a limit of 3, two items running and four waiting, one item starts
            // and three keep waiting.
            while (_waiting.Count > 0 && (_maxDownloads == 0 || _running.Count < _maxDownloads))
            {
                IQueueItem item = _waiting[0];
                _waiting.RemoveAt(0);
                _running.Add(item);
                item.Start(null);
            }
            // Runs even when nothing started, so a freed slot or a changed limit still reshares
            // the speed.
            ApplySpeedLimit();
        }

        private void ApplySpeedLimit()
        {
            // With nothing running there is no one to share with, and the division below would be
            // by zero.
            if (_running.Count == 0) return;
            // The KB/s total times 1024, split by integer division: 1000 KB/s over 3 running items
            // gives 1024000 / 3 = 341333 each. A total of 0 gives 0 to every item.
            int limit = _speedList.CurrentSpeedLimit * 1024 / _running.Count;
            foreach (IQueueItem item in _running)
            {
                item.SpeedLimit = limit;
            }
        }
    }
}

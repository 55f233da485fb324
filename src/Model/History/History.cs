/*
 * Keeps a process-wide list of finished downloads behind one lock. The list is loaded once from a
 * binary file and rewritten in full inside the lock after every Append, effective Remove or Clear.
 * Change events fire after the lock is released. Readers such as enumeration and search work on a
 * copy taken under the lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using FMDownloaderSDK;
using NLog;
using VideoDownloader.Settings;

namespace VideoDownloader.Model.History
{
    /// <summary>
    /// The finished downloads, newest first. Loaded from history.dat in the program folder on
    /// first use and written back on every change.
    /// </summary>
    /// <remarks>
    /// The file holds Entry copies: BinaryFormatter reads every method signature of the types it
    /// writes, and HistoryItem.Thumbnail names a WPF type, which Mono lacks.
    /// </remarks>
    public class History : IEnumerable<HistoryItem>
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Lazy's default mode runs the constructor once, even under concurrent first access. The
        /// file is therefore read only when Instance is first used.
        /// </summary>
        private static readonly Lazy<History> _instance = new Lazy<History>(() => new History());
        private readonly object _sync = new object();
        /// <summary>
        /// This is reassigned only by the constructor. All later access goes through _sync.
        /// </summary>
        private List<HistoryItem> _items = new List<HistoryItem>();

        [Serializable]
        private class Entry
        {
            public string Title, Url, AnotherUrl, OutputPath, ThumbnailPath;
            public DateTime Time;
            public SiteID SiteId;
            public TimeSpan Duration;
            public long Size;
            public bool IsAdult;
        }

        private History()
        {
            // With no file the history starts empty, and the first change creates the file.
            if (!File.Exists(FilePath)) return;
            try
            {
                using (var stream = File.OpenRead(FilePath))
                {
                    // The file must hold a List<Entry>. An unreadable or foreign file leaves the
                    // list empty, and the next Save overwrites the file.
                    var entries = (List<Entry>) new BinaryFormatter().Deserialize(stream);
                    // Only plain fields are copied back. Thumbnail is filled later from
                    // ThumbnailPath when it is first read.
                    _items = entries.Select(e => new HistoryItem
                    {
                        Title = e.Title, Url = e.Url, AnotherUrl = e.AnotherUrl, OutputPath = e.OutputPath,
                        ThumbnailPath = e.ThumbnailPath, Time = e.Time, SiteId = e.SiteId, Duration = e.Duration,
                        Size = e.Size, IsAdult = e.IsAdult
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                _logger.WarnException("History not loaded", ex);
            }
        }

        public static History Instance
        {
            get { return _instance.Value; }
        }

        private static string FilePath
        {
            get { return Path.Combine(UserSettings.DefaultFVDPath, "history.dat"); }
        }

        public event EventHandler<HistoryItem> AppendEvent;

        public event EventHandler<HistoryItem> RemoveEvent;

        public event EventHandler ClearEvent;

        public void Append(HistoryItem item)
        {
            lock (_sync)
            {
                // Inserting at index 0 keeps the newest item first.
                _items.Insert(0, item);
                // Saving inside the lock writes a list that no other thread is changing at the
                // same time.
                Save();
            }
            var handler = AppendEvent;
            if (handler != null) handler(this, item);
        }

        public void Remove(HistoryItem item)
        {
            lock (_sync)
            {
                // HistoryItem does not override Equals, so only the same instance is removed. An
                // absent item causes neither a save nor an event.
                if (!_items.Remove(item)) return;
                Save();
            }
            var handler = RemoveEvent;
            if (handler != null) handler(this, item);
        }

        public void Clear()
        {
            lock (_sync)
            {
                _items.Clear();
                Save();
            }
            var handler = ClearEvent;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public int IndexOf(HistoryItem item)
        {
            lock (_sync)
            {
                // This compares by reference as well and returns -1 for an item that is not held.
                return _items.IndexOf(item);
            }
        }

        /// <summary>
        /// Searches Title, Url and OutputPath for text, ignoring case, on a thread-pool thread;
        /// onCompleted runs there unless the worker is cancelled first.
        /// </summary>
        public SearchWorker SearchAsync(string text, Action<SearchWorker> onCompleted)
        {
            // The search runs over a copy taken now, so items added or removed later are not seen
            // by it.
            return new SearchWorker(Snapshot(), text, onCompleted);
        }

        public IEnumerator<HistoryItem> GetEnumerator()
        {
            return Snapshot().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// A copy lets callers enumerate while other threads append or remove, without the list
        /// changing underneath them.
        /// </summary>
        private List<HistoryItem> Snapshot()
        {
            lock (_sync)
            {
                return new List<HistoryItem>(_items);
            }
        }

        /// <summary>
        /// Callers hold _sync. File.Create truncates the old file, and any failure is only logged,
        /// leaving the in-memory list as it was.
        /// </summary>
        private void Save()
        {
            try
            {
                Directory.CreateDirectory(UserSettings.DefaultFVDPath);
                using (var stream = File.Create(FilePath))
                {
                    // Entries store ThumbnailPath but not the loaded image.
                    new BinaryFormatter().Serialize(stream, _items.Select(i => new Entry
                    {
                        Title = i.Title, Url = i.Url, AnotherUrl = i.AnotherUrl, OutputPath = i.OutputPath,
                        ThumbnailPath = i.ThumbnailPath, Time = i.Time, SiteId = i.SiteId, Duration = i.Duration,
                        Size = i.Size, IsAdult = i.IsAdult
                    }).ToList());
                }
            }
            catch (Exception ex)
            {
                _logger.WarnException("History not saved", ex);
            }
        }
    }
}

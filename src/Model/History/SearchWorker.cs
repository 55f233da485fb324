/*
 * Filters the history by a case-insensitive substring of title, URL or output path and passes the
 * matches to a callback; the constructor itself starts the work, and Cancel only keeps the result
 * from being reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace VideoDownloader.Model.History
{
    /// <summary>
    /// One history search running on a thread-pool thread. Result stays null until the search is
    /// done; a cancelled search never reports.
    /// </summary>
    public class SearchWorker
    {
        private volatile bool _isCancelled;

        internal SearchWorker(IList<HistoryItem> items, string text, Action<SearchWorker> onCompleted)
        {
            // The list is enumerated on a pool thread without a lock, and onCompleted also runs on
            // that thread.
            ThreadPool.QueueUserWorkItem(state =>
            {
                var found = items.Where(item => Contains(item.Title, text) || Contains(item.Url, text) ||
                                                Contains(item.OutputPath, text)).ToList();
                // Checked only after the full scan, so cancelling does not shorten the work.
                if (_isCancelled) return;
                Result = found;
                if (onCompleted != null) onCompleted(this);
            });
        }

        public IEnumerable<HistoryItem> Result { get; private set; }

        public void Cancel()
        {
            _isCancelled = true;
        }

        private static bool Contains(string value, string text)
        {
            // A null or empty text matches every non-null value, because IndexOf returns 0 for an
            // empty string.
            return value != null && value.IndexOf(text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}

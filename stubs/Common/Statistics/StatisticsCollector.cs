// Replaces the maker's Common library (Common.Statistics collector and builder base): collects
// the fields of one statistics record and hands them to the chosen sender on a worker thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Common.Statistics
{
    public class StatisticsCollector
    {
        private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        internal IStatisticsSender Sender { get; set; }

        /// <summary>
        /// A field added twice keeps the last value.
        /// </summary>
        public void Add(string key, object value)
        {
            _fields[key] = value;
        }

        /// <summary>
        /// Sends a copy of the fields in the background; a failed send is dropped.
        /// </summary>
        public void SendMessage()
        {
            IStatisticsSender sender = Sender;
            var fields = new Dictionary<string, object>(_fields);
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    sender.Send(fields);
                }
                catch (Exception)
                {
                }
            });
        }
    }

    public abstract class StatisticsCollectorBuilderAbstract<T> where T : StatisticsCollectorBuilderAbstract<T>
    {
        private readonly StatisticsCollector _collector = new StatisticsCollector();

        protected StatisticsCollector Collector
        {
            get { return _collector; }
        }

        protected abstract T This { get; }

        public T AddToCollector(string key, object value)
        {
            _collector.Add(key, value);
            return This;
        }

        public T WithStatisticsSender(IStatisticsSender sender)
        {
            _collector.Sender = sender;
            return This;
        }

        public StatisticsCollector GetCollector()
        {
            return _collector;
        }
    }
}

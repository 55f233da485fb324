// Replaces the maker's Common library (Common.Tools.StatisticLog): times named tasks and writes
// each finished task's name and duration to System.Diagnostics.Trace.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Common.Tools
{
    public static class StatisticLog
    {
        private static readonly Dictionary<Guid, KeyValuePair<string, DateTime>> _tasks = new Dictionary<Guid, KeyValuePair<string, DateTime>>();

        public static Guid LogTaskStart(string taskName)
        {
            Guid id = Guid.NewGuid();
            lock (_tasks)
            {
                _tasks[id] = new KeyValuePair<string, DateTime>(taskName, DateTime.UtcNow);
            }
            return id;
        }

        public static void LogTaskEnd(Guid id)
        {
            KeyValuePair<string, DateTime> task;
            lock (_tasks)
            {
                if (!_tasks.TryGetValue(id, out task))
                {
                    return;
                }
                _tasks.Remove(id);
            }
            Trace.WriteLine(string.Format("{0} took {1}", task.Key, DateTime.UtcNow - task.Value));
        }
    }
}

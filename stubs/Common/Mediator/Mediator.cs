// Replaces the maker's Common library (Common.Mediator): one message hub per message type T.
// Callbacks are kept per message; NotifyColleagues calls a copy of the list, so a callback may
// register others while it runs.
using System;
using System.Collections.Generic;

namespace Common.Mediator
{
    public sealed class Mediator<T>
    {
        private static readonly Mediator<T> _instance = new Mediator<T>();

        private readonly Dictionary<T, List<Action<object>>> _callbacks = new Dictionary<T, List<Action<object>>>();
        private readonly object _lock = new object();

        private Mediator()
        {
        }

        public static Mediator<T> Instance
        {
            get { return _instance; }
        }

        public void Register(Action<object> callback, T message)
        {
            lock (_lock)
            {
                List<Action<object>> list;
                if (!_callbacks.TryGetValue(message, out list))
                {
                    list = new List<Action<object>>();
                    _callbacks.Add(message, list);
                }
                list.Add(callback);
            }
        }

        public void NotifyColleagues(T message, object args)
        {
            Action<object>[] callbacks;
            lock (_lock)
            {
                List<Action<object>> list;
                if (!_callbacks.TryGetValue(message, out list))
                {
                    return;
                }
                callbacks = list.ToArray();
            }
            foreach (var callback in callbacks)
            {
                callback(args);
            }
        }
    }
}

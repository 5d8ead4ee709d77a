using System;
using System.Collections.Generic;
using System.Linq;

namespace ConverterCommon.Tools.Mediator
{
    /// <summary>
    /// Passes a message from the models to every callback registered for it.
    /// </summary>
    public class Mediator
    {
        private static readonly Mediator _instance = new Mediator();
        private readonly Dictionary<ViewModelMessage, List<Action<object>>> _callbacks = new Dictionary<ViewModelMessage, List<Action<object>>>();

        public static Mediator Instance
        {
            get { return _instance; }
        }

        public void Register(Action<object> callback, ViewModelMessage message)
        {
            lock (_callbacks)
            {
                List<Action<object>> list;
                if (!_callbacks.TryGetValue(message, out list))
                    _callbacks[message] = list = new List<Action<object>>();
                list.Add(callback);
            }
        }

        public void NotifyColleagues(ViewModelMessage message, object args = null)
        {
            List<Action<object>> list;
            lock (_callbacks)
            {
                if (!_callbacks.TryGetValue(message, out list))
                    return;
                list = list.ToList();
            }
            foreach (var callback in list)
                callback(args);
        }
    }
}

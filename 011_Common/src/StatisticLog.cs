using System;
using System.Collections.Generic;
using System.Diagnostics;
using NLog;

namespace Common
{
    /// <summary>
    /// The program's usage statistics: named values and timed tasks, written to the "Statistic" log.
    /// </summary>
    public static class StatisticLog
    {
        private static readonly Logger _logger = LogManager.GetLogger("Statistic");
        private static readonly Dictionary<Guid, KeyValuePair<string, Stopwatch>> _tasks = new Dictionary<Guid, KeyValuePair<string, Stopwatch>>();

        public static void LogValues(string key, object value)
        {
            _logger.Info("{0}={1}", key, value);
        }

        /// <summary>
        /// Starts timing a task; LogTaskEnd with the returned id logs how long it took.
        /// </summary>
        public static Guid LogTaskStart(string key)
        {
            var id = Guid.NewGuid();
            lock (_tasks)
                _tasks[id] = new KeyValuePair<string, Stopwatch>(key, Stopwatch.StartNew());
            _logger.Info("{0} started", key);
            return id;
        }

        /// <summary>
        /// An id that was never started, or has already ended, is ignored.
        /// </summary>
        public static void LogTaskEnd(Guid id)
        {
            KeyValuePair<string, Stopwatch> task;
            lock (_tasks)
            {
                if (!_tasks.TryGetValue(id, out task))
                    return;
                _tasks.Remove(id);
            }
            _logger.Info("{0} ended after {1} ms", task.Key, task.Value.ElapsedMilliseconds);
        }
    }
}

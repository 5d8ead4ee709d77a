/*
 * Runs an action on a thread-pool timer, either repeatedly every interval starting one interval
 * after construction, or once through ScheduleOnce, after which the scheduler disposes itself.
 */
using System;
using System.Threading;

namespace ProductUpdater.Services
{
    public class Scheduler : IDisposable
    {
        private readonly Timer _timer;
        private readonly Action _action;
        private bool _invokeOnce;
        private bool _disposed;

        private Scheduler(TimeSpan interval, Action action, bool invokeOnce)
        {
            _invokeOnce = invokeOnce;
            _action = action;
            // A period of -1 milliseconds disables periodic signalling, so the timer fires only at
            // the first due time.
            TimeSpan ignore = invokeOnce? TimeSpan.FromMilliseconds(-1) : interval;
            _timer = new Timer(TimerElapsed, null, interval, ignore);
        }

        public Scheduler(TimeSpan interval, Action action) : this(interval, action, false)
        {
        }

        private void TimerElapsed(object state)
        {
            // Skips callbacks that arrive after Dispose has already run.
            if (!_disposed)
            {
                _action.Invoke();
                if (_invokeOnce)
                    Dispose();
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _timer.Dispose();
                _disposed = true;
            }
        }

        public static Scheduler ScheduleOnce(TimeSpan interval, Action action)
        {
            return new Scheduler(interval, action, true);
        }
    }

}

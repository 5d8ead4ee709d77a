/*
 * Implements the periodic scheduler with a System.Threading.Timer, whose callback runs on a
 * thread-pool thread, first after one interval and then every interval.
 */
using System;
using System.Threading;

namespace Monetization.Model
{
    public class PeriodicScheduler : IPeriodicScheduler
    {
        private Timer _timer;

        public void Start(TimeSpan interval, Action action)
        {
            // A call while a timer exists is ignored, so the first action and interval stay in
            // effect until Stop.
            if (_timer == null)
            {
                _timer = new Timer(_ =>
                {
                    action.Invoke();
                }, null, interval, interval);
            }
        }

        public void Stop()
        {
            // Changing to Infinite halts further callbacks, and clearing the field lets the next
            // Start create a fresh timer.
            _timer?.Change(Timeout.Infinite, Timeout.Infinite);
            _timer = null;
        }
    }
}

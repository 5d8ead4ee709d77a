/*
 * Runs queued actions one at a time on a dedicated foreground thread, throttled by a health
 * budget: each action costs 10 points and a timer restores 10 per interval up to 100. Enqueue and
 * the worker share the task queue under one lock, while the worker and the timer share the health
 * counter under another. A null action acts as a stop signal, so WaitAndJoin lets earlier actions
 * finish before the thread exits.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace GAnalytics
{
    public class WorkingQueue : IWorkingQueue
    {
        private readonly object _locker = new object();
        private readonly object _workerLifeLocker = new object();
        private readonly Thread _worker;
        private readonly Timer _replenishWorkerHealthTimer;
        private readonly Queue<Action> _tasks = new Queue<Action>();
        private const int _workerFullHealthPoints = 100;
        private const int _workerHealthReplenishRate = 10;
        private const int _workerHealthLossRate = 10;

        private volatile int _workerHealthPoints = 100;

        public WorkingQueue(TimeSpan workingRate)
        {
            _replenishWorkerHealthTimer = new Timer();
            _replenishWorkerHealthTimer.Elapsed += ReplenishHealth;
            _replenishWorkerHealthTimer.Interval = workingRate.TotalMilliseconds;
            _replenishWorkerHealthTimer.Start();
            // The foreground thread keeps the process alive until WaitAndJoin stops it.
            _worker = new Thread(WorkAllDay) {IsBackground = false};
            _worker.Start();
        }

        public WorkingQueue() : this(TimeSpan.FromSeconds(1))
        {
        }

        private void ReplenishHealth(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            lock (_workerLifeLocker)
            {
                if (_workerHealthPoints <= _workerFullHealthPoints - _workerHealthReplenishRate)
                {
                    _workerHealthPoints += _workerHealthReplenishRate;
                }
                // Pulses on every tick so a worker waiting for health rechecks its condition.
                Monitor.Pulse(_workerLifeLocker);
            }
        }

        private void WorkAllDay()
        {
            while (true)
            {
                Action dirty;

                lock (_locker)
                {
                    while (_tasks.Count == 0)
                    {
                        Monitor.Wait(_locker);
                    }
                    dirty = _tasks.Dequeue();
                }
                if (dirty == null) 
                    return;
                try
                {
                    lock (_workerLifeLocker)
                    {
                        _workerHealthPoints -= _workerHealthLossRate;
                        // Starting at 100, eight actions run back to back; the ninth drops health
                        // to 10 and waits for a tick to raise it to 20.
                        while (_workerHealthPoints <= _workerHealthLossRate)
                        {
                            Monitor.Wait(_workerLifeLocker);
                        }
                        // The action runs while holding the health lock, so timer ticks block
                        // until it returns.
                        dirty();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void Enqueue(Action work)
        {
            lock (_locker)
            {
                _tasks.Enqueue(work);
                Monitor.Pulse(_locker);
            }
        }

        public void WaitAndJoin()
        {
            Enqueue(null);
            _worker.Join();
            _replenishWorkerHealthTimer.Stop();
        }
    }
}

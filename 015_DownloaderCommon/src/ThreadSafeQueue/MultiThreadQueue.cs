/*
 * Runs queued actions one at a time on a BackgroundWorker and keeps only the latest pending
 * action: queuing while busy replaces the pending action instead of appending to it. Queue stores
 * the action as next and starts a worker only when none is running. The worker then loops, moving
 * next into current and executing it, until nothing is pending. QueueAction.Empty, compared by
 * reference, means no action.
 */
using System;
using System.ComponentModel;

namespace DownloaderCommon.ThreadSafeQueue
{
    public class MultiThreadQueue
    {
        readonly Object _locker = new Object();
        volatile bool _isAvailable = true;
        IQueueAction _currentAction;
        IQueueAction _nextAction;
        BackgroundWorker _worker;

        public void Queue(IQueueAction action)
        {
            if (SetNextAndCheckAvailibility(action))
            {
                Run();
            }
        }

        public bool IsAvailable
        {
            get
            {
                lock (_locker)
                {
                    return _isAvailable;
                }
            }
        }

        private bool SetNextAndCheckAvailibility(IQueueAction action)
        {
            lock (_locker)
            {
                // Queuing the action that is currently executing clears any pending action and
                // does not schedule it to run again.
                if (_currentAction == action)
                {
                    _nextAction = QueueAction.Empty;
                    return false;
                }

                _nextAction = action;
                // Only the caller that switches _isAvailable to false starts a worker, so at most
                // one loop runs at a time.
                if (_isAvailable)
                {
                    _isAvailable = false;
                    return true;
                }

                return false;
            }
        }

        private void Run()
        {
            _worker = new BackgroundWorker();
            _worker.DoWork += RunAsync;
            _worker.RunWorkerAsync();
        }

        // выполняем действия в очереди до тех пор,
        // пока не будет выполнено последнее и нет новых действий
        private void RunAsync(object sender, DoWorkEventArgs e)
        {
            try
            {
                while (!CheckNextIsEmpty())
                {
                    _currentAction.Execute();
                }
            }
            catch
            {
                // If an action throws, the queue is marked available again before the exception is
                // rethrown, so a later Queue call can start a new worker; the pending action is
                // left in place.
                lock (_locker)
                {
                    _currentAction = QueueAction.Empty;
                    _isAvailable = true;
                }
                throw;
            }
        }

        private bool CheckNextIsEmpty()
        {
            lock (_locker)
            {
                if (_nextAction != QueueAction.Empty)
                {
                    _currentAction = _nextAction;
                    _nextAction = QueueAction.Empty;
                    return false;
                }

                // Clearing the current action and marking the queue available happen under the
                // same lock as the emptiness check, so a Queue call racing with loop exit is
                // either picked up by the loop or starts a new worker.
                _currentAction = QueueAction.Empty;
                _isAvailable = true;
                return true;
            }
        }
    }
}

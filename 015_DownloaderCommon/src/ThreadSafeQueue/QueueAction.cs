/*
 * Wraps a delegate as an IQueueAction; the shared Empty instance is a no-op that MultiThreadQueue
 * compares by reference to mean nothing pending.
 */
using System;

namespace DownloaderCommon.ThreadSafeQueue
{
    public class QueueAction : IQueueAction
    {
        public QueueAction(Action action)
        {
            _action = action;
        }

        public void Execute()
        {
            _action.Invoke();
        }

        public static IQueueAction Empty
        {
            get
            {
                return _empty;
            }
        }

        private readonly Action _action;

        private static readonly QueueAction _empty = new QueueAction(() => { });
    }
}

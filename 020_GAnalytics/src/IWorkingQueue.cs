/*
 * Queues actions for background execution; WaitAndJoin waits for queued work to finish.
 */
using System;

namespace GAnalytics
{
    public interface IWorkingQueue
    {
        void Enqueue(Action work);
        void WaitAndJoin();
    }
}

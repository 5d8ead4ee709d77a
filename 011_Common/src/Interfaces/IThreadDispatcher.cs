using System;

namespace Common.Interfaces
{
    public interface IThreadDispatcher
    {
        void BeginInvoke(Action action);

        void Invoke(ThreadDispatcherPriority priority, Action action);
    }
}

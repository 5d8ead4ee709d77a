/*
 * Adapts a WPF Dispatcher to IThreadDispatcher. Callers can run work on the dispatcher's thread,
 * either queued or waited for, using the app's own priority enum.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Common.Interfaces;

namespace VideoConverter.Tools
{
    public class ThreadDispatcher : IThreadDispatcher
    {
        private readonly Dispatcher _dispatcher;

        public ThreadDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher; 
        }

        /// <summary>
        /// Normal and Render map one to one; any other value falls back to Normal.
        /// </summary>
        private DispatcherPriority ToNativePriority(ThreadDispatcherPriority priority)
        {
            switch (priority)
            {
                case ThreadDispatcherPriority.Normal:
                    return DispatcherPriority.Normal;

                case ThreadDispatcherPriority.Render:
                    return DispatcherPriority.Render;

                default:
                    return DispatcherPriority.Normal;
            }
        }

        public void BeginInvoke(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }

        public void Invoke(ThreadDispatcherPriority priority, Action action)
        {
            // The ThreadStart cast gives the lambda a concrete delegate type for the Delegate
            // parameter. The call blocks until the action has run.
            _dispatcher.Invoke(ToNativePriority(priority),(ThreadStart) (() => action.Invoke()));
        }
    }
}

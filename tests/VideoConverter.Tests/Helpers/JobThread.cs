using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Threading;

namespace VideoConverter.Tests.Helpers
{
    /// <summary>
    /// A job run as on the program's UI thread: a thread of its own whose dispatcher runs only this job's timers, and whose
    /// callbacks come back on that dispatcher, as WPF's context brings them.
    /// </summary>
    public static class JobThread
    {
        /// <summary>
        /// Runs the job on its own thread and waits for it; what it throws is thrown here.
        /// </summary>
        public static void Run(Action job)
        {
            ExceptionDispatchInfo error = null;
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherContext());
                try
                {
                    job();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
            });
            thread.Start();
            thread.Join();
            error?.Throw();
        }

        /// <summary>
        /// Runs this thread's dispatcher until done, or for a minute at the most.
        /// </summary>
        public static void RunUntil(Func<bool> done)
        {
            var frame = new DispatcherFrame();
            var end = DateTime.Now.AddSeconds(60);
            var watch = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
            watch.Tick += (s, e) => frame.Continue = !done() && DateTime.Now < end;
            watch.Start();
            Dispatcher.PushFrame(frame);
            watch.Stop();
        }

        private class DispatcherContext : SynchronizationContext
        {
            private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

            public override void Post(SendOrPostCallback d, object state)
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, d, state);
            }
        }
    }
}

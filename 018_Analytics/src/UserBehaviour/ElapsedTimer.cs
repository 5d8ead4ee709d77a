/*
 * Measures milliseconds since construction or the last StartNew, using a Stopwatch started
 * immediately.
 */
using System;
using System.Diagnostics;

namespace Analytics.UserBehaviour
{
    public class ElapsedTimer : IElapsedTimer, IDisposable
    {
        private Stopwatch _sw;

        public ElapsedTimer() {
            _sw = new Stopwatch();
            _sw.Start();
        }

        public void StartNew()
        {
            // Replaces the stopwatch rather than restarting it, so timing resets to zero.
            _sw = Stopwatch.StartNew();
        }

        public long GetElapsedMillis()
        {
            return _sw.ElapsedMilliseconds;
        }

        public void Dispose()
        {
            _sw.Stop();
        }
    }
}

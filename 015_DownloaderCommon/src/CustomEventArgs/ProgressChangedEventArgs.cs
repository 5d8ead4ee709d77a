/*
 * Immutable event data carrying a single progress value, set once in the constructor and exposed
 * read-only.
 */
using System;

namespace DownloaderCommon.CustomEventArgs
{
    public class ProgressChangedEventArgs : EventArgs
    {
        public double Progress
        {
            get
            {
                return _progress;
            }
        }

        public ProgressChangedEventArgs(double progress)
        {
            _progress = progress;
        }

        private readonly double _progress;
    }
}

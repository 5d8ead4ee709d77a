/*
 * Carries an optional untyped result to Completed handlers; the actions here pass the output file
 * name, which receivers cast to string.
 */
using System;

namespace DownloaderCommon.CustomEventArgs
{
    public class CompletedEventArgs: EventArgs
    {
        private object _result;

        public CompletedEventArgs(object result)
        {
            _result = result;
        }

        public CompletedEventArgs()
        {
            _result = null;
        }

        public object Result
        {
            get { return _result; }
        }
    }
}

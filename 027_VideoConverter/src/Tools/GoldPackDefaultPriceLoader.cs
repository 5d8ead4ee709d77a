/*
 * Fetches a single integer price from a web address on a background task and reports the outcome
 * through events. StartAsync checks its arguments, stores the address and timeout, and queues
 * Execute on the thread pool. Execute calls QueryPrice and then raises Completed, or raises
 * ErrorOccured with the caught exception. Both events are raised on that background thread, and
 * Result holds the price only once Completed has fired.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace VideoConverter.Tools
{
    public class GoldPackDefaultPriceLoader
    {
        /// <summary>
        /// Set by the first accepted StartAsync call and never cleared, so an instance runs once;
        /// any later call throws.
        /// </summary>
        private bool _isStarted;
        private Uri _targetUri;
        private int _timeout;
        /// <summary>
        /// Does not wait for the download; a timeout of 0 or less throws before any state changes.
        /// </summary>
        public void StartAsync(Uri targetUri, int timeoutInSeconds = 5)
        {
            if (_isStarted)
            {
                throw new InvalidOperationException("Loader has already been started.");
            }
            if (timeoutInSeconds < 1)
            {
                throw new ArgumentOutOfRangeException("timeoutInSeconds", timeoutInSeconds, "It must be positive number");
            }
            _targetUri = targetUri;
            _timeout = timeoutInSeconds;
            _isStarted = true;
            Task.Factory.StartNew(Execute);
        }

        public int Result { get; private set; }

        public event EventHandler Completed;
        public event EventHandler ErrorOccured;
        
        private void Execute()
        {
            try
            {
                Result = QueryPrice();
                NotifyOnCompleted();
            }
            catch (Exception e)
            {
                NotifyOnError(e);
            }
        }

        private int QueryPrice()
        {
            string result;
            var request = (HttpWebRequest)WebRequest.Create(_targetUri);
            request.Method = "GET";
            // The same limit covers getting the response and reading it, in milliseconds: the
            // default of 5 becomes 5000.
            request.Timeout = _timeout*1000;
            request.ReadWriteTimeout = _timeout*1000;
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                using (var stream = new StreamReader(response.GetResponseStream()))
                {
                    result = stream.ReadToEnd();
                }
            }
            // The whole body must be an integer; anything else makes int.Parse throw, which
            // Execute turns into ErrorOccured.
            return int.Parse(result);
        }

        /// <summary>
        /// Wraps the exception in System.IO.ErrorEventArgs; an exception thrown by a handler is
        /// swallowed and only traced.
        /// </summary>
        private void NotifyOnError(Exception exception)
        {
            try
            {
                var handler = ErrorOccured;
                if (handler != null)
                {
                    handler(this, new ErrorEventArgs(exception));
                }
            }
            catch
            {
                Trace.WriteLine("Failed to raise 'ErrorOccured' evens");
            }
        }
        private void NotifyOnCompleted()
        {
            try
            {
                var handler = Completed;
                if (handler != null)
                {
                    handler(this, new EventArgs());
                }
            }
            catch
            {
                Trace.WriteLine("Failed to raise 'ErrorOccured' evens");
            }
        }
    }
}

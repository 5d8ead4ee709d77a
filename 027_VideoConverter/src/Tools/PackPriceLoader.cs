/*
 * Downloads a pack price as an integer on a background task and reports it through events.
 * LoadPriceAsync starts Execute on a task. Execute raises PriceLoaded with the parsed value, or
 * ErrorOccured with any exception from the request or the parse, so handlers run on that task's
 * thread, not the caller's.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace VideoConverter.Tools
{
    public class PackPriceLoader : IPackPriceLoader
    {
        private readonly Uri _priceUri;
        private readonly int _timeout;

        public PackPriceLoader(Uri priceUri, int timeoutInSeconds = 5)
        {
            _priceUri = priceUri;
            // A zero or negative timeout falls back to 5 seconds.
            _timeout = timeoutInSeconds > 0 ? timeoutInSeconds : 5;
        }

        public void LoadPriceAsync()
        {
            Task.Factory.StartNew(Execute);
        }

        public event PriceLoadedEventHandler PriceLoaded;
        public event EventHandler ErrorOccured;

        private void Execute()
        {
            try
            {
                OnPriceLoaded(LoadPrice());
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }
        }

        private int LoadPrice()
        {
            string result;

            var webRequest = (HttpWebRequest)WebRequest.Create(_priceUri);
            webRequest.Method = "GET";
            // Seconds are converted to milliseconds, so 5 becomes 5000, for both the request and
            // the reading of the response.
            webRequest.Timeout = _timeout * 1000;
            webRequest.ReadWriteTimeout = _timeout*1000;

            using (var response = (HttpWebResponse)webRequest.GetResponse())
            {
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    result = reader.ReadToEnd();
                }
            }

            // A body that is not an integer throws here and surfaces as ErrorOccured.
            return Int32.Parse(result);
        }

        private void OnErrorOccured(Exception exception)
        {
            try
            {
                var handler = ErrorOccured;
                if (handler != null)
                {
                    handler(this, new ErrorEventArgs(exception));
                }
            }
            catch { }
        }

        private void OnPriceLoaded(int loadedPrice)
        {
            // Handler exceptions are swallowed here, so a failing PriceLoaded handler does not
            // trigger ErrorOccured.
            try
            {
                var handler = PriceLoaded;
                if (handler != null)
                {
                    handler(this, new PriceLoadedEventArgs(loadedPrice));
                }
            }
            catch { }
        }
    }
}

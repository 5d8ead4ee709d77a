/*
 * Reports a constant price through events instead of fetching anything, so PriceLoaded fires
 * synchronously during LoadPriceAsync. Both raisers swallow any exception a subscriber throws.
 */
using System;
using System.IO;

namespace VideoConverter.Tools
{
    /// <summary>
    /// Fixed price of 9. LoadPriceAsync is virtual and the raisers are protected so subclasses can
    /// supply another fixed price.
    /// </summary>
    public class GoldPackOnExitPriceLoader : IPackPriceLoader
    {
        private readonly int _price;

        public event PriceLoadedEventHandler PriceLoaded;

        public event EventHandler ErrorOccured;

        public virtual void LoadPriceAsync()
        {
            try
            {
                OnPriceLoaded(9);
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
        }

        protected void OnErrorOccured(Exception exception)
        {
            try
            {
                // Copying the delegate to a local first avoids a race with a subscriber detaching
                // between the null check and the call.
                var handler = ErrorOccured;
                if (handler != null)
                {
                    // The exception travels inside System.IO's ErrorEventArgs; EventHandler
                    // subscribers must cast and call GetException to read it.
                    handler(this, new ErrorEventArgs(exception));
                }
            }
            catch
            {
            }
        }

        protected void OnPriceLoaded(int loadedPrice)
        {
            try
            {
                var handler = PriceLoaded;
                if (handler != null)
                {
                    handler(this, new PriceLoadedEventArgs(loadedPrice));
                }
            }
            catch
            {
            }
        }
    }
}

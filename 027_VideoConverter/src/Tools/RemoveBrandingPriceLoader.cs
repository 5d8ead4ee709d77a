/*
 * Unlike GoldPackOnExitPriceLoader, its raisers are private and LoadPriceAsync is not virtual, so
 * a subclass cannot change the price.
 */
using System;
using System.IO;

namespace VideoConverter.Tools
{
    /// <summary>
    /// Fixed price of 19. Nothing is fetched, so PriceLoaded fires synchronously inside LoadPriceAsync.
    /// </summary>
    public class RemoveBrandingPriceLoader : IPackPriceLoader
    {
        public event PriceLoadedEventHandler PriceLoaded;

        public event EventHandler ErrorOccured;

        public void LoadPriceAsync()
        {
            try
            {
                OnPriceLoaded(19);
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
        }

        private void OnErrorOccured(Exception exception)
        {
            try
            {
                // Snapshotting the delegate stops a concurrent unsubscribe from nulling it between
                // the check and the call.
                var handler = ErrorOccured;
                if (handler != null)
                {
                    // Subscribers read the exception through the ErrorEventArgs GetException
                    // method after casting their EventArgs.
                    handler(this, new ErrorEventArgs(exception));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A throwing subscriber stops later subscribers in the chain, but the exception never
        /// reaches the caller of LoadPriceAsync.
        /// </summary>
        private void OnPriceLoaded(int loadedPrice)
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

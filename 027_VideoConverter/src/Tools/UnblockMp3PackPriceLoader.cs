/*
 * Reports a constant price of 9 via PriceLoaded, raised synchronously within LoadPriceAsync; both
 * branches of UnblockMP3Pack use it.
 */
using System;

namespace VideoConverter.Tools
{
    public class UnblockMp3PackPriceLoader : IPackPriceLoader
    {
        public event PriceLoadedEventHandler PriceLoaded;

        public event EventHandler ErrorOccured;

        public void LoadPriceAsync()
        {
            OnPriceLoaded(this.LoadPriceInternal());
        }

        private int LoadPriceInternal()
        {
            return 9;
        }

        /// <summary>
        /// Subscriber exceptions are caught and dropped, so they never reach LoadPriceAsync's
        /// caller.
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

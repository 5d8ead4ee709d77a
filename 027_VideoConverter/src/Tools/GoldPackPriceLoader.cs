/*
 * Reports a constant price of 19 through PriceLoaded, raised synchronously before LoadPriceAsync
 * returns. Any exception a subscriber throws is swallowed.
 */
using System;

namespace VideoConverter.Tools
{
    class GoldPackPriceLoader : IPackPriceLoader
    {
        public event PriceLoadedEventHandler PriceLoaded;

        public event EventHandler ErrorOccured;

        public void LoadPriceAsync()
        {
            OnPriceLoaded(this.LoadPriceInternal());
        }

        private int LoadPriceInternal()
        {
            return 19;
        }

        private void OnPriceLoaded(int loadedPrice)
        {
            try
            {
                // The local copy keeps the delegate from turning null between the check and the
                // invoke.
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

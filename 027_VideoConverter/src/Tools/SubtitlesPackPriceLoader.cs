/*
 * LoadPriceInternal returns the constant 19, and OnPriceLoaded raises PriceLoaded with it
 * synchronously, inside LoadPriceAsync.
 */
using System;

namespace VideoConverter.Tools
{
    class SubtitlesPackPriceLoader : IPackPriceLoader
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

        /// <summary>
        /// Any exception thrown by a subscriber is caught and discarded here, so handler failures
        /// never surface to LoadPriceAsync's caller.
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

/*
 * Carries the integer price parsed by the loader to PriceLoaded handlers.
 */
using System;

namespace VideoConverter.Tools
{
    public class PriceLoadedEventArgs : EventArgs
    {
        public int Price { get; private set; }

        public PriceLoadedEventArgs(int price)
        {
            Price = price;
        }
    }
}

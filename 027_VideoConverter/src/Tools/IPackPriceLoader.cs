/*
 * Contract for loading a pack price asynchronously, with the price delivered through the
 * PriceLoaded event and failures reported through ErrorOccured.
 */
namespace VideoConverter.Tools
{
    using System;

    public delegate void PriceLoadedEventHandler(object sender, PriceLoadedEventArgs eventArgs);

    public interface IPackPriceLoader
    {
        event PriceLoadedEventHandler PriceLoaded;

        event EventHandler ErrorOccured;

        void LoadPriceAsync();
    }
}

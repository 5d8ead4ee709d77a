/*
 * Returns the text provider for additional items of a given product.
 */
using Monetization.Payments;

namespace Monetization.Services.TextProviders.AdditionalItems
{
    public interface IAdditionalItemTextProviderFactory
    {
        IAdditionalItemTextProvider GetTextProvider(Products product);
    }
}

/*
 * Maps an additional-item product to a new text provider instance on each call; only three
 * products are supported.
 */
using System;
using Monetization.Payments;

namespace Monetization.Services.TextProviders.AdditionalItems
{
    public class AdditionalItemTextProviderFactory : IAdditionalItemTextProviderFactory
    {
        public IAdditionalItemTextProvider GetTextProvider(Products product)
        {
            switch (product)
            {
                case Products.DravotoVideoConverterProgramActivationKey:
                    return new ProgramActivationKeyTextProvider();
                case Products.DravotoVideoConverterDownloadInsuranceService:
                    return new DownloadInsuranceServiceTextProvider();
                case Products.DravotoVideoConverterTechnicalSupport:
                    return new TechnicalSupportTextProvider();
                default:
                    // Any other product throws ArgumentException with a message naming the
                    // product, so callers must pass only these three.
                    throw new ArgumentException($"{nameof(product)} {product.ToString()} is not additional item!");
            }
        }
    }
}

/*
 * Returns the pack features for a given offer type and offerwall tunnel.
 */
using System.Collections.Generic;
using Monetization.Payments;

namespace Monetization.Services.TextProviders.PackFeatures
{
    public interface IOfferFeatureProvider
    {
        List<PackFeature> Provide(OfferType offerType, OfferwallTunnel offerwallTunnel);
    }
}

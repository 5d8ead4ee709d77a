/*
 * Builds the premium pack offers from prices read through an ISubscriptionPricesProvider.
 */
using System.Collections.Generic;
using Monetization.Payments.PriceProvidersInterfaces;

namespace Monetization.Payments
{
    public interface IFvdPackOffersFactory
    {
        IEnumerable<IOffer> GetPremiumPackOffers(ISubscriptionPricesProvider subscriptionPricesProvider);
    }
}

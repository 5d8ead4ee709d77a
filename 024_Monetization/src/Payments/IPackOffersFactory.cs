/*
 * Builds offers from price providers: a sequence for the mega pack flow, and a single exit offer
 * priced with a discount amount.
 */
using System.Collections.Generic;
using Monetization.Payments.PriceProvidersInterfaces;

namespace Monetization.Payments
{
    public interface IPackOffersFactory
    {
        IEnumerable<IOffer> GetMegaPackEverywhereOffers(ISubscriptionPricesProvider subscriptionPricesProvider);
        IOffer GetPackThroughExitOffer(IUnlimitedPriceProvider exitOfferPriceProvider, IDiscountAmountProvider discountAmountProvider);
    }
}

/*
 * Creates the three premium-pack offers: a one-month subscription, a six-month subscription and a
 * lifetime one-time offer. All are priced from the subscription prices provider passed in, and all
 * use the currency read once at construction. The result is ordered short period, long period,
 * then unlimited.
 */
using System.Collections.Generic;
using Monetization.Payments.PriceProvidersInterfaces;

namespace Monetization.Payments
{
    public class FvdPackOffersFactory : IFvdPackOffersFactory
    {
        /// <summary>
        /// Read once in the constructor, so every offer from this instance uses the same currency
        /// even if the provider's answer later changes.
        /// </summary>
        private readonly Currency _currency;

        public FvdPackOffersFactory(IOfferCurrencyProvider offerCurrencyProvider)
        {
            _currency = offerCurrencyProvider.GetCurrency();
        }

        public IEnumerable<IOffer> GetPremiumPackOffers(ISubscriptionPricesProvider subscriptionPricesProvider)
        {
            var shortPeriodOffer = new SubscriptionOffer(
                subscriptionPricesProvider.GetShortPeriodPrice(),
                Products.FvdPremiumPackSubscriptionShortPeriod,
                PackType.PremiumPack,
                OfferType.Monthly,
                _currency,
                null
            );
            var longPeriodOffer = new SubscriptionOffer(
                subscriptionPricesProvider.GetLongPeriodPrice(),
                Products.FvdPremiumPackSubscriptionLongPeriod,
                PackType.PremiumPack,
                OfferType.SixMonth,
                _currency,
                null
            );
            // The lifetime pack is a plain Offer, not a SubscriptionOffer, so it carries no
            // renewal behaviour.
            var unlimitedPeriodOffer = new Offer(
                subscriptionPricesProvider.GetUnlimitedPeriodPrice(),
                Products.FvdPremiumPackUnlimited,
                PackType.PremiumPack,
                OfferType.LifeTime,
                _currency,
                null);

            return new IOffer[]
            {
                shortPeriodOffer,
                longPeriodOffer,
                unlimitedPeriodOffer
            };
        }
    }
}

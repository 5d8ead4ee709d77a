/*
 * Builds the mega-pack offer set: a weekly trial, a yearly and a monthly offer that share one
 * product, and a lifetime offer. It also builds a separate discounted lifetime exit offer. Trial
 * and monthly products are chosen by feature toggles read on every call. Prices come from the
 * provider passed in, and the currency is fixed at construction.
 */
using System.Collections.Generic;
using Monetization.Payments.PriceProvidersInterfaces;
using SplitTesting.Tests;
using Toggling;

namespace Monetization.Payments
{
    public class PackOffersFactory: IPackOffersFactory
    {
        private readonly Currency _currency;

        public PackOffersFactory(IOfferCurrencyProvider offerCurrencyProvider)
        {
            this._currency = offerCurrencyProvider.GetCurrency();
        }

        public IEnumerable<IOffer> GetMegaPackEverywhereOffers(ISubscriptionPricesProvider subscriptionPricesProvider)
        {
            // This cast throws InvalidCastException unless the provider also implements
            // ICrossedOutSubscriptionPricesProvider, so callers must pass one that supplies
            // crossed-out prices.
            var crossedOutPriceProvider = (ICrossedOutSubscriptionPricesProvider) subscriptionPricesProvider;
            var unlimitedProduct = GetMegaPackUnlimited();
            var trialProduct = GetMegaPackTrial();
            var middleProduct = GetMegaPackMiddleProduct();
            
            var lifetimeOffer = new Offer(
                subscriptionPricesProvider.GetUnlimitedPeriodPrice(),
                unlimitedProduct,
                PackType.MegaPackEverywhere,
                OfferType.LifeTime,
                _currency,
                null,
                crossedOutPriceProvider.GetCrossedOutUnlimitedPeriodPrice());
            // The trial subscription starts at the initial short-period price. It also receives a
            // crossed-out short-period price and the regular short-period price.
            var liteTrialOffer = new SubscriptionOffer(
                subscriptionPricesProvider.GetInitialShortPeriodPrice(),
                trialProduct,
                PackType.MegaPackEverywhere,
                OfferType.Weekly,
                _currency,
                null,
                crossedOutPriceProvider.GetCrossedOutShortPeriodPrice(),
                subscriptionPricesProvider.GetShortPeriodPrice());
            // The yearly offer is a one-time Offer with no crossed-out price, yet it uses the same
            // product as the monthly subscription below.
            IOffer oneYearOffer = new Offer(
                subscriptionPricesProvider.GetOneYearPrice(),
                middleProduct,
                PackType.MegaPackEverywhere,
                OfferType.Yearly,
                _currency,
                null);
            // The monthly subscription is priced at the initial long-period price, not the
            // short-period one.
            IOffer oneMonthOffer = new SubscriptionOffer(
                subscriptionPricesProvider.GetInitialLongPeriodPrice(),
                middleProduct,
                PackType.MegaPackEverywhere,
                OfferType.Monthly,
                _currency,
                null,
                crossedOutPriceProvider.GetCrossedOutLongPeriodPrice());

            // Returned order is trial, yearly, monthly, lifetime, which differs from the order the
            // offers were built in.
            return new List<IOffer> { liteTrialOffer, oneYearOffer, oneMonthOffer, lifetimeOffer };
        }

        private static Products GetMegaPackMiddleProduct()
        {
            // When the ImprovedOffers toggle is on, both the yearly and the monthly offers switch
            // to the pure monthly product.
            if (ImprovedOffers.IsEnabled)
            {
                return Products.FvcMegaPackMonthlyPure;
            }

            return Products.FvcMegaPackMonthly;
        }

        private static Products GetMegaPackTrial()
        {
            // With the free-converter toggle on, the trial uses the free everywhere product;
            // otherwise it uses the mega-only trial.
            if (Configuration.IsEnabled<FreeFvcConfigToggle>())
            {
                return Products.FvcMegapackTrialEverywherFree;
            }

            return Products.FvcMegaPackTrialInMegaOnly;
        }

        private static Products GetMegaPackUnlimited()
        {
            return Products.DravotoMegaPack;
        }

        private static Products GetMegaPackExitOffer()
        {
            return Products.DravotoMegaPackExitOfferDiscounted;
        }

        public IOffer GetPackThroughExitOffer(IUnlimitedPriceProvider exitOfferPriceProvider,
            IDiscountAmountProvider exitOfferDiscountAmountProvider)
        {
            // Price and discount come from two separate providers, and the discount is passed by
            // name because the optional crossed-out price is skipped.
            return new Offer(
                exitOfferPriceProvider.GetUnlimitedPrice(),
                GetMegaPackExitOffer(),
                PackType.MegaPackEverywhere,
                OfferType.LifeTime,
                _currency,
                null,
                discountAmount: exitOfferDiscountAmountProvider.GetDiscountAmount());
        }
    }
}

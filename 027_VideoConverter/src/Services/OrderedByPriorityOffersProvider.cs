using System;
using System.Collections.Generic;
using System.Linq;
using GoCartMonad;
using Monetization.Payments;
using Monetization.Services;
using SplitTesting;
using SplitTesting.Tests;
using VideoConverter.Monetization;

namespace VideoConverter.Services
{
    [ShouldBeRemovedWithExperiment(typeof (InstantShowCheckoutSplitTest))]
    public class OrderedByPriorityOffersProvider
    {
        private readonly OfferCurrencyProvider _offerCurrencyProvider;
        private readonly IPackOffersFactory _packOffersFactory;
        private readonly FvcAdvancedSubscriptionPricesProvider _fvcAdvancedSubscriptionPricesProvider;
        private readonly UnlimitedPriceProvider _exitOfferPriceProvider;

        public OrderedByPriorityOffersProvider(FvcAdvancedSubscriptionPricesProvider fvcAdvancedSubscriptionPricesProvider, IPackOffersFactory packOffersFactory,
            OfferCurrencyProvider offerCurrencyProvider, UnlimitedPriceProvider exitOfferPriceProvider)
        {
            _fvcAdvancedSubscriptionPricesProvider = fvcAdvancedSubscriptionPricesProvider;
            _packOffersFactory = packOffersFactory;
            _offerCurrencyProvider = offerCurrencyProvider;
            _exitOfferPriceProvider = exitOfferPriceProvider;
        }

        public IEnumerable<IOffer> Provide()
        {
            // Entries may be null: FirstOrDefault yields null when the factory returns no offer of
            // a given type, and callers see that slot as null rather than a shorter list.
            var megaPackAdvancedOffers = _packOffersFactory.GetMegaPackEverywhereOffers(_fvcAdvancedSubscriptionPricesProvider).ToList();

            var oneYearOffer = megaPackAdvancedOffers.FirstOrDefault(x => x.Type == OfferType.OneTimeMultiDevice);
            var twoYearsOffer = megaPackAdvancedOffers.FirstOrDefault(x => x.Type == OfferType.InstallmentMultiDevice);
            var subscriptionMegapackOffer = megaPackAdvancedOffers.FirstOrDefault(x => x.Type == OfferType.Subscription);

            var currency = _offerCurrencyProvider.GetCurrency();
            // The discounted subscription is built here rather than taken from the factory, priced
            // by GetDiscountPrice and in the currency from the offer currency provider.
            var subscriptionOfferMultiDeviceWithDiscount = new Offer(_fvcAdvancedSubscriptionPricesProvider.GetDiscountPrice(), Products.MiroVia,
                PackType.Subscription, OfferType.Subscription, currency);

            // The same exit-offer price provider is passed for both arguments.
            var packOffer = _packOffersFactory.GetPackThroughExitOffer(_exitOfferPriceProvider, _exitOfferPriceProvider);

            // Array order is the display priority: one-time multi-device, discounted subscription,
            // mega-pack subscription, exit pack, then installment.
            var result = new[]
            {
                oneYearOffer,
                subscriptionOfferMultiDeviceWithDiscount,
                subscriptionMegapackOffer,
                packOffer,
                twoYearsOffer
            };

            return result;
        }
    }
}

/*
 * Builds a PayPal payment link for one payment. GenerateLinkFor maps the offer's product to a
 * product id, picks a subscription model and looks up a fixed discount. It hands these, with the
 * price, currency and culture, to ServerSuppliedPayPalPayment, which produces the link. The
 * subscription model comes from the optional prices provider for week-trial and subscription
 * products, and is null for everything else. A fallback payment URL, either built in or supplied
 * to the constructor, is wrapped in a DefaultUriProvider on every call. Products with no id
 * mapping make link generation throw.
 */
namespace Monetization.Payments
{
    using System;
    using System.Net.Http;
    using Analytics;
    using Common.Tools;
    using DefaultPaymentUriProviders;
    using Monetization.Payments.PriceProvidersInterfaces;

    public class PayPalLinkGenerator : ILinkGenerator
    {
        /// <summary>
        /// Passed unchanged to every ServerSuppliedPayPalPayment, as are _analytics and
        /// _httpClient; this class does not call them itself.
        /// </summary>
        private readonly IEnvironmentProvider _environmentProvider;

        private readonly IAnalytics _analytics;

        private readonly HttpClient _httpClient;

        /// <summary>
        /// Culture name handed to each payment; this class does not parse or check it.
        /// </summary>
        private readonly string _applicationCulture;

        /// <summary>
        /// Optional, but it supplies all prices, lengths and units of the subscription models, so
        /// it must be set whenever a subscription or week-trial product is linked.
        /// </summary>
        private readonly ISubscriptionPricesProvider _pricesProvider;

        /// <summary>
        /// Fallback payment URL given to DefaultUriProvider on each call; a non-blank
        /// defaultPaypalLink passed to the constructor replaces it.
        /// </summary>
        private readonly string _paypalDefaultUriString =
                        @"https://www.paypal.com/cgi-bin/webscr?cmd=_xclick" +
                        @"&business=paypal%40vendor.example" +
                        @"&item_name=Dravoto+Video+Converter+Mega+Pack+Unlimited" +
                        @"&amount=0.95" +
                        @"&lc=US" +
                        @"&no_shipping=1" +
                        @"&currency_code=USD";

        public PayPalLinkGenerator(
            IEnvironmentProvider environmentProvider,
            IAnalytics analytics,
            HttpClient httpClient,
            string applicationCulture,
            ISubscriptionPricesProvider pricesProvider = null,
            string defaultPaypalLink = null)
        {
            // Null, empty or whitespace-only links keep the built-in fallback. Any other string is
            // kept as-is and is only parsed as a Uri later, in GenerateLinkFor.
            if (!string.IsNullOrWhiteSpace(defaultPaypalLink))
            {
                _paypalDefaultUriString = defaultPaypalLink;
            }

            _environmentProvider = environmentProvider;
            _analytics = analytics;
            _httpClient = httpClient;
            _applicationCulture = applicationCulture;
            _pricesProvider = pricesProvider;
        }

        /// <summary>
        /// Builds a fresh payment object per call; this class keeps no state between calls. The
        /// subscription model is computed first, then the product id, total price, currency code
        /// and discount are evaluated in argument order. An unmapped product throws from
        /// GetProductId before any link is built. The fallback string is parsed here, so an invalid
        /// custom link surfaces as a UriFormatException on the first call, not in the constructor.
        /// </summary>
        public string GenerateLinkFor(IPaymentInfo paymentInfo)
        {
            var defaultPaypalUriProvider = new DefaultUriProvider(new Uri(_paypalDefaultUriString));

            PayPalAdvancedSubscriptionModel settings = GetAdvancedSubscription(paymentInfo);

            // settings is null for any product outside the two switches in
            // GetAdvancedSubscription, so one-off products reach the payment without a
            // subscription model.
            var paypal = new ServerSuppliedPayPalPayment(
                GetProductId(paymentInfo.Offer.Product),
                paymentInfo.Offer.TotalPrice,
                _applicationCulture,
                null,
                _environmentProvider,
                _analytics,
                _httpClient,
                paymentInfo.Offer.Currency.ToCurrencyCode(),
                defaultPaypalUriProvider,
                settings,
                GetDiscountAmountForProduct(paymentInfo.Offer.Product));

            // The session id is set on the payment before GenerateLink runs, so it is in place
            // when the link is built.
            paypal.SetPaymentSessionGuid(paymentInfo.PaymentSessionId);

            return paypal.GenerateLink();
        }

        /// <summary>
        /// Fixed-price weekly model that, unlike the models below, reads nothing from the prices
        /// provider.
        /// </summary>
        [Obsolete]
        private PayPalAdvancedSubscriptionModel GetOneWeekSubscriptionForRegularPack()
        {
            return new PayPalAdvancedSubscriptionModel
            {
                FirstPaymentPrice = 0.95m,
                FirstPeriodLength = 1,
                FirstPeriodTimeUnit = "W",
                AfterPaymentPrice = 4.95m
            };
        }

        /// <summary>
        /// Same shape as the weekly model, but with a one-month unit and fixed prices of 1.95 and
        /// then 9.95.
        /// </summary>
        [Obsolete]
        private PayPalAdvancedSubscriptionModel GetOneMonthSubscriptionForRegularPack()
        {
            return new PayPalAdvancedSubscriptionModel
            {
                FirstPaymentPrice = 1.95m,
                FirstPeriodLength = 1,
                FirstPeriodTimeUnit = "M",
                AfterPaymentPrice = 9.95m
            };
        }

        /// <summary>
        /// Builds exactly the same model as GetLongPeriodSubscriptionForRegularPack, from the
        /// provider's long-period values.
        /// </summary>
        [Obsolete]
        private PayPalAdvancedSubscriptionModel GetSixMonthsSubscriptionForRegularPack()
        {
            return new PayPalAdvancedSubscriptionModel
            {
                FirstPaymentPrice = _pricesProvider.GetInitialLongPeriodPrice(),
                FirstPeriodLength = _pricesProvider.GetLongPeriodLength(),
                FirstPeriodTimeUnit = _pricesProvider.GetLongPeriodUnit(),
                AfterPaymentPrice = _pricesProvider.GetLongPeriodPrice()
            };
        }

        /// <summary>
        /// Short-period model: the first payment price, period length and unit come from the
        /// provider's short-period getters, followed by the short-period regular price. A null
        /// provider makes this throw NullReferenceException.
        /// </summary>
        private PayPalAdvancedSubscriptionModel GetShortPeriodSubscriptionForRegularPack()
        {
            return new PayPalAdvancedSubscriptionModel
            {
                FirstPaymentPrice = _pricesProvider.GetInitialShortPeriodPrice(),
                FirstPeriodLength = _pricesProvider.GetShortPeriodLength(),
                FirstPeriodTimeUnit = _pricesProvider.GetShortPeriodUnit(),
                AfterPaymentPrice = _pricesProvider.GetShortPeriodPrice()
            };
        }

        /// <summary>
        /// Long-period counterpart built from the provider's long-period getters; it serves the
        /// 1-month, second-position and 6-month subscription products.
        /// </summary>
        private PayPalAdvancedSubscriptionModel GetLongPeriodSubscriptionForRegularPack()
        {
            return new PayPalAdvancedSubscriptionModel
            {
                FirstPaymentPrice = _pricesProvider.GetInitialLongPeriodPrice(),
                FirstPeriodLength = _pricesProvider.GetLongPeriodLength(),
                FirstPeriodTimeUnit = _pricesProvider.GetLongPeriodUnit(),
                AfterPaymentPrice = _pricesProvider.GetLongPeriodPrice()
            };
        }

        /// <summary>
        /// Chooses the subscription model in two passes. The first switch sends every 1-month,
        /// 1-month second-position and 6-month subscription of each pack, plus the Mega pack
        /// second-position product, to the long-period model. The second switch sends each pack's
        /// week trial to the short-period model. For example, DravotoWebPackSubscription1Month gets
        /// the long-period model, DravotoWebPackSubscription1WeekTrial gets the short one, and
        /// WebPackSale falls through both and gets null. A product must be listed here to receive
        /// any model.
        /// </summary>
        private PayPalAdvancedSubscriptionModel GetAdvancedSubscription(IPaymentInfo paymentInfo)
        {
            Products product = paymentInfo.Offer.Product;

            switch (product)
            {
                case Products.DravotoRemoveBrandingSubscription1Month:
                case Products.DravotoRemoveBrandingSubscription1MonthPosition2:
                case Products.DravotoRemoveBrandingSubscription6Months:

                case Products.DravotoSubtitlesPackSubscription1Month:
                case Products.DravotoSubtitlesPackSubscription1MonthPosition2:
                case Products.DravotoSubtitlesPackSubscription6Months:

                case Products.DravotoWebPackSubscription1Month:
                case Products.DravotoWebPackSubscription1MonthPosition2:
                case Products.DravotoWebPackSubscription6Months:

                case Products.DravotoMp3PackSubscription1Month:
                case Products.DravotoMp3PackSubscription1MonthPosition2:
                case Products.DravotoMp3PackSubscription6Months:

                case Products.DravotoSuperSpeedPackSubscription1Month:
                case Products.DravotoSuperSpeedPackSubscription1MonthPosition2:
                case Products.DravotoSuperSpeedPackSubscription6Months:

                case Products.DravotoGoldPackSubscription1Month:
                case Products.DravotoGoldPackSubscription1MonthPosition2:
                case Products.DravotoGoldPackSubscription6Months:

                case Products.DravotoMegaPackSubscription1MonthPosition2:
                    return GetLongPeriodSubscriptionForRegularPack();
            }

            // Week-trial products only; they share no value with the first switch, so the order of
            // the two switches does not change the result.
            switch (product)
            {
                case Products.DravotoRemoveBrandingSubscription1WeekTrial:

                case Products.DravotoSubtitlesPackSubscription1WeekTrial:

                case Products.DravotoWebPackSubscription1WeekTrial:

                case Products.DravotoMp3PackSubscription1WeekTrial1:

                case Products.DravotoSuperSpeedPackSubscription1WeekTrial:

                case Products.DravotoGoldPackUnlimited1WeekTrialF:

                case Products.DravotoMegaPack1WeekTrial:
                    return GetShortPeriodSubscriptionForRegularPack();
            }

            // Every other product, including lifetime, sale and Sb products, gets no model.
            return null;
        }

        /// <summary>
        /// Returns a fixed discount that is passed to the payment: 10 for the sale, exit-offer and
        /// migration products, 19 for the weekly gift card, and 0.0 (default(double)) for all
        /// others. For example, DravotoGoldPackSale gives 10 and DravotoMegaPackLifetimeSale gives
        /// 0.
        /// </summary>
        private static double GetDiscountAmountForProduct(Products product)
        {
            switch (product)
            {
                case Products.DravotoGoldPackSale:
                case Products.DravotoMegaPackLifetimeExitOffer:
                case Products.FmMigrationPack:
                case Products.FmMigrationGoldPack:
                case Products.FmMigrationSuperSpeedPack:
                    return 10;
                case Products.DravotoMegaPackWeeklySubscriptionGiftCard:
                    return 19;
                default:
                    return default(double);
            }
        }

        /// <summary>
        /// Maps each product to the fixed id string handed to ServerSuppliedPayPalPayment. Ids
        /// cannot be derived from enum names: several values share one id, and names differ in form
        /// (for example, DravotoGoldPackSale gives "dravoto-gold-pack-exit-offer"). Both plain and
        /// hyphenated styles occur. Undefined throws InvalidOperationException, and any value not
        /// listed throws ArgumentOutOfRangeException, either of which aborts GenerateLinkFor.
        /// </summary>
        private static string GetProductId(Products product)
        {
            switch (product)
            {
                case Products.DravotoAudioConverterInfinitePackUnlimited:
                    return "dravotoaudioconverterinfinitepackunlimited";

                case Products.DravotoAudioConverterInfinitePack1Year:
                    return "dravotoaudioconverterinfinitepack1year";

                case Products.DravotoVideoConverterMegaPackUnlimited:
                    return "dravotovideoconvertermegapackunlimited";

                case Products.DravotoVideoConverterMegaPack1Year:
                    return "dravotovideoconvertermegapack1year";

                case Products.DravotoVideoConverterWebPack1Year:
                    return "dravotovideoconverterwebpack1year";

                case Products.DravotoVideoConverterWebPackUnlimited:
                    return "dravotovideoconverterwebpackunlimited";

                case Products.WebPackSale:
                    return "webpacksale";

                case Products.DravotoVideoConverterGoldPackUnlimited:
                    return "dravotovideoconvertergoldpackunlimited";

                case Products.DravotoVideoConverterGoldPack1Year:
                    return "dravotovideoconvertergoldpack1year";

                case Products.GoldPackSale85:
                    return "goldpacksale85";

                case Products.KingLevel:
                    return "kinglevel";

                // This case and DravotoMegaPackLifetimeExitOffer further down also receive the
                // discount of 10 from GetDiscountAmountForProduct.
                case Products.DravotoGoldPackSale:
                    return "dravoto-gold-pack-exit-offer";

                // The renew product and variant A share one id, so the link cannot tell them apart
                // by id.
                case Products.DravotoGoldPackUnlimitedRenew:
                case Products.DravotoGoldPackUnlimitedA:
                    return "dravotogoldpackunlimiteda";

                case Products.DravotoGoldPack1YearA:
                    return "dravotogoldpack1yeara";

                case Products.RemoveBrandingSale85:
                    return "removebrandingsale85";

                case Products.DravotoVideoConverterSubtitlePackUnlimited:
                    return "dravotovideoconvertersubtitlepackunlimited";

                case Products.DravotoVideoConverterSubtitlePack1Year:
                    return "dravotovideoconvertersubtitle1year";

                case Products.DravotoVideoConverterSubtitlePackUnlimitedSale:
                    return "subtitlespacksale85";

                case Products.SuperSpeedPackUnlimited:
                    return "superspeedpackunlimited";

                case Products.SuperspeedPack1Year:
                    return "superspeedpack1year";

                case Products.SuperSpeedPackSale45:
                    return "superspeedpacksale45";

                case Products.VideoToMp3Forever:
                    return "videotomp3forever";

                case Products.VideoToMp31Year:
                    return "videotomp31year";

                case Products.ConversionToMp3Sale85:
                    return "conversiontomp3sale85";

                case Products.FvdPremiumPack:
                    return "fvdpremiumpack";

                case Products.DravotoVideoDownloaderPremiumPackUnlimited:
                    return "dravotovideodownloaderpremiumpackunlimited";

                case Products.DravotoVideoDownloaderPremiumPack1Year:
                    return "dravotovideodownloaderpremiumpack1year";

                // Three sale variants share one id, so the id alone does not show which one was
                // sold.
                case Products.PremiumPackSale:
                case Products.PremiumPackSale45:
                case Products.PremiumPackSale85:
                    return "premiumpacksale";

                case Products.PremiumConversionUnlimited:
                    return "premiumconversionunlimited";

                case Products.PremiumConversion1Year:
                    return "premiumconversion1year";

                case Products.FvdPremiumPackUnlimited:
                    return "fvdpremiumpackunlimited";

                case Products.FvdPremiumPack1Year:
                    return "fvdpremiumpack1year";

                case Products.DravotoRemoveBrandingSubscriptionFor1Month:
                    return "dravotoremovebrandingsubscriptionfor1month";

                case Products.DravotoPremiumPackSubscriptionFor1Month:
                    return "dravotopremiumpacksubscriptionfor1month";

                case Products.FvdPremiumPackSubscriptionFor1Month:
                    return "fvd-premium-pack-subscription-1-month";

                case Products.FvdPremiumPackSubscriptionFor6Months:
                    return "fvd-premium-pack-subscription-6-months";

                // From here on, each Sb1/Sb2 pair (and, for remove branding, a third spelling)
                // maps to one shared id per pack and period; for example, both
                // DravotoGoldPack1MonthSb1 and DravotoGoldPack1MonthSb2 give
                // "dravoto-gold-pack-1-month-sb".
                case Products.DravotoGoldPack1MonthSb1:
                case Products.DravotoGoldPack1MonthSb2:
                    return "dravoto-gold-pack-1-month-sb";

                case Products.DravotoGoldPack6MonthSb1:
                case Products.DravotoGoldPack6MonthSb2:
                    return "dravoto-gold-pack-6-month-sb";

                case Products.DravotoSuperSpeedPack1MonthSb1:
                case Products.DravotoSuperSpeedPack1MonthSb2:
                    return "dravoto-super-speed-pack-1-month-sb";

                case Products.DravotoSuperSpeedPack6MonthSb1:
                case Products.DravotoSuperSpeedPack6MonthSb2:
                    return "dravoto-super-speed-pack-6-month-sb";

                case Products.DravotoWebPack1MonthSb1:
                case Products.DravotoWebPack1MonthSb2:
                    return "dravoto-web-pack-1-month-sb";

                case Products.DravotoWebPack6MonthSb1:
                case Products.DravotoWebPack6MonthSb2:
                    return "dravoto-web-pack-6-month-sb";

                case Products.DravotoMegaPack1MonthSb1:
                case Products.DravotoMegaPack1MonthSb2:
                    return "dravoto-mega-pack-1-month-sb";

                case Products.DravotoMegaPack6MonthsSb1:
                case Products.DravotoMegaPack6MonthsSb2:
                    return "dravoto-mega-pack-6-months-sb";

                case Products.DravotoMp31MonthSb1:
                case Products.DravotoMp31MonthSb2:
                    return "dravoto-mp3-1-month-sb";

                case Products.DravotoMp36MonthSb1:
                case Products.DravotoMp36MonthSb2:
                    return "dravoto-mp3-6-month-sb";

                case Products.DravotoRemoveBranding1MonthSb1:
                case Products.DravotoRemoveBranding1MonthS:
                case Products.DravotoRemoveBranding1MonthSb2:
                    return "dravoto-remove-branding-1-month-sb";

                case Products.DravotoRemoveBranding6MonthSb1:
                case Products.DravotoRemoveBranding6MonthSb2:
                case Products.DravotoRemoveBranding6MonthSb:
                    return "dravoto-remove-branding-6-month-sb";

                // promotions
                case Products.DravotoRemoveBrandingSubscription1WeekTrial:
                    return "dravoto-remove-branding-1-week-sub-promotion";

                // Each Subscription1Month, 1MonthPosition2 and 6Months promotion id here belongs
                // to a product that GetAdvancedSubscription gives the long-period model. Each
                // 1-week promotion id belongs to a product given the short-period model.
                case Products.DravotoRemoveBrandingSubscription1Month:
                    return "dravoto-remove-branding-1-month-sub-promotion";

                case Products.DravotoRemoveBrandingSubscription1MonthPosition2:
                    return "dravoto-remove-branding-1-month-secondposition-sub-promotion";

                case Products.DravotoRemoveBrandingSubscription6Months:
                    return "dravoto-remove-branding-6-month-sub-promotion";

                // The Subtitles Sb pairs sit among the promotions but, like the earlier Sb
                // products, get no subscription model.
                case Products.DravotoSubtitlesPack1MonthSb1:
                case Products.DravotoSubtitlesPack1MonthSb2:
                    return "dravoto-subtitles-pack-1-month-sb";

                case Products.DravotoSubtitlesPack6MonthSb1:
                case Products.DravotoSubtitlesPack6MonthSb2:
                    return "dravoto-subtitles-pack-6-month-sb";

                case Products.DravotoSuper:
                    return "dravotosupersale";

                case Products.DravotoSubtitlesPackSubscription1WeekTrial:
                    return "dravoto-subtitles-pack-1-week-sub-promotion";

                case Products.DravotoSubtitlesPackSubscription1Month:
                    return "dravoto-subtitles-pack-1-month-sub-promotion";

                case Products.DravotoSubtitlesPackSubscription1MonthPosition2:
                    return "dravoto-subtitles-pack-1-month-secondposition-sub-promotion";

                case Products.DravotoSubtitlesPackSubscription6Months:
                    return "dravoto-subtitles-pack-6-months-sub-promotion";

                case Products.DravotoWebPackSubscription1WeekTrial:
                    return "dravoto-web-pack-1-week-sub-promotion";

                case Products.DravotoWebPackSubscription1Month:
                    return "dravoto-web-pack-1-month-sub-promotion";

                case Products.DravotoWebPackSubscription1MonthPosition2:
                    return "dravoto-web-pack-1-month-secondposition-sub-promotion";

                case Products.DravotoWebPackSubscription6Months:
                    return "dravoto-web-pack-6-months-sub-promotion";

                case Products.DravotoMp3PackSubscription1WeekTrial1:
                    return "dravoto-mp3-1-week-sub-promotion";

                case Products.DravotoMp3PackSubscription1Month:
                    return "dravoto-mp3-1-month-sub-promotion";

                case Products.DravotoMp3PackSubscription1MonthPosition2:
                    return "dravoto-mp3-1-month-secondposition-sub-promotion";

                case Products.DravotoMp3PackSubscription6Months:
                    return "dravoto-mp3-6-months-sub-promotion";

                case Products.DravotoSuperSpeedPackSubscription1WeekTrial:
                    return "dravoto-super-speed-pack-1-week-sub-promotion";

                case Products.DravotoSuperSpeedPackSubscription1Month:
                    return "dravoto-super-speed-pack-1-month-sub-promotion";

                case Products.DravotoSuperSpeedPackSubscription1MonthPosition2:
                    return "dravoto-super-speed-pack-1-month-secondposition-sub-promotion";

                case Products.DravotoSuperSpeedPackSubscription6Months:
                    return "dravoto-super-speed-pack-6-months-sub-promotion";

                // The gold pack trial is named Unlimited1WeekTrialF in the enum, yet it still gets
                // the week-trial promotion id and the short-period model.
                case Products.DravotoGoldPackUnlimited1WeekTrialF:
                    return "dravoto-gold-pack-1-week-sub-promotion";

                case Products.DravotoGoldPackSubscription1Month:
                    return "dravoto-gold-pack-1-month-sub-promotion";

                case Products.DravotoGoldPackSubscription1MonthPosition2:
                    return "dravoto-gold-pack-1-month-secondposition-sub-promotion";

                case Products.DravotoGoldPackSubscription6Months:
                    return "dravoto-gold-pack-6-months-sub-promotion";

                case Products.DravotoMegaPack1WeekTrial:
                    return "dravoto-mega-pack-1-week-sub-promotion";

                case Products.DravotoMegaPackSubscription1MonthPosition2:
                    return "dravoto-mega-pack-1-month-secondposition-sub-promotion";

                // The two lifetime sale values map to different ids. Of the Mega pack values in
                // this block, only the exit offer and the gift card carry a discount.
                case Products.DravotoMegaPackLifetimeSale:
                    return "dravoto-mega-pack-lifetime";

                case Products.DravotoMegaPackLifetimeSaleF:
                    return "dravoto-mega-pack-lifetime-sale";

                case Products.DravotoMegaPackLifetimeExitOffer:
                    return "dravoto-mega-pack-lifetime-exit-offer";

                case Products.DravotoMegaPackWeeklySubscriptionGiftCard:
                    return "dravoto-mega-pack-weekly-subscription-gift-card";

                // DravotoMegaPack1WeekTrial1 is separate from DravotoMegaPack1WeekTrial: it has
                // its own id and, being absent from GetAdvancedSubscription, gets no subscription
                // model.
                case Products.DravotoMegaPack1WeekTrial1:
                    return "dravoto-mega-pack-1-week-trial";

                // Gets its own id, with no discount and no subscription model.
                case Products.DravotoIceland10Percent:
                    return "dravoto-mega-pack-1-week-sub-promotion-10";

                // Placeholders: the PayPal ids of the Mega Pack offer wall's products are not in the tree.
                case Products.FvcMegaPackTrialInMegaOnly:
                    return "<PAYPAL_PRODUCT_ID_FVC_MEGA_PACK_TRIAL_IN_MEGA_ONLY>";

                case Products.FvcMegaPackMonthly:
                    return "<PAYPAL_PRODUCT_ID_FVC_MEGA_PACK_MONTHLY>";

                case Products.FvcMegaPackMonthlyPure:
                    return "<PAYPAL_PRODUCT_ID_FVC_MEGA_PACK_MONTHLY_PURE>";

                case Products.DravotoMegaPack:
                    return "<PAYPAL_PRODUCT_ID_DRAVOTO_MEGA_PACK>";

                case Products.MegaPackEverywhere:
                    return "<PAYPAL_PRODUCT_ID_MEGA_PACK_EVERYWHERE>";

                // Undefined is rejected with InvalidOperationException; every unlisted value
                // reaches default and throws ArgumentOutOfRangeException.
                case Products.Undefined:
                    throw new InvalidOperationException("Unknown product");

                default:
                    throw new ArgumentOutOfRangeException("Product not found");
            }
        }
    }
}

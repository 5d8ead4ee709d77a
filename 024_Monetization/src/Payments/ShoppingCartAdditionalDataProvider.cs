/*
 * Assembles the extra data sent with a shopping-cart payment. App details are fixed at
 * construction, while the offer name and localized texts are computed per call. The shape of the
 * texts depends on the offer type. Weekly trials get extra texts, with the renewal price and date
 * substituted into the one-time charge description. The free-converter toggle swaps those extra
 * texts for a combined special-offer line.
 */
using System;
using System.Globalization;
using System.Linq;
using Common;
using Monetization.Services.TextProviders.InApp;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.TextProviders.ShoppingCart;
using Toggling;

namespace Monetization.Payments
{
    public class ShoppingCartAdditionalDataProvider : IShoppingCartAdditionalDataProvider
    {
        /// <summary>
        /// Nullable and passed through to the data unchanged, so a missing port stays null.
        /// </summary>
        private readonly int? _localServerPort;
        private readonly string _language;
        private readonly string _appVersion;
        private readonly string _appName;
        private readonly ShoppingCartTextProviderFactory _shoppingCartTextProviderFactory;
        private readonly IOfferFeatureProvider _offerFeatureProvider;

        public ShoppingCartAdditionalDataProvider(int? localServerPort, ApplicationSettings applicationSettings, ShoppingCartTextProviderFactory shoppingCartTextProviderFactory,
        IOfferFeatureProvider offerFeatureProvider)
        {
            _localServerPort = localServerPort;
            // Keeps only the two-letter ISO language of the configured culture: for example, de-DE
            // gives de. GetCultureInfo throws CultureNotFoundException for an unrecognized culture
            // name.
            _language = CultureInfo.GetCultureInfo(applicationSettings.Culture).TwoLetterISOLanguageName;
            _appVersion = applicationSettings.TargetedVersion;
            // The build toggle overrides the configured application name for the whole lifetime of
            // this instance.
            _appName = Configuration.IsEnabled<FoundlingBuildConfigToggle>() ? "Foundling" :
                applicationSettings.CurrentApplication.ToString();
            this._shoppingCartTextProviderFactory = shoppingCartTextProviderFactory;
            this._offerFeatureProvider = offerFeatureProvider;
        }

        /// <summary>
        /// Each call returns a new anonymous object. Its offer name is the offer type's enum name,
        /// and its localization strings are built fresh for this payment.
        /// </summary>
        public object Provide(IPaymentInfo paymentInfo)
        {
            return new
            {
                localServerPort=_localServerPort,
                language = _language,
                appVersion = _appVersion,
                appName = _appName,
                offerName = paymentInfo.Offer.Type.ToString(),
                localizationStrings = GetLocalizationStrings(paymentInfo),
                packLogoUrl = "https://static.example/mbl/images/mega_transparent.png"
            };
        }

        private object GetLocalizationStrings(IPaymentInfo paymentInfo)
        {
            var inAppMegaPackTitleTextProvider = new MegaPackTitleTextProvider(paymentInfo.Offer);
            var megapackFeatureTextProvider = _shoppingCartTextProviderFactory.OneWeekTrial;
            var allFeaturesGenerator = _shoppingCartTextProviderFactory.AllFeatures;
            // Only features marked highlighted for this offer type and tunnel are kept, reduced to
            // their text.
            var offerFeatures = _offerFeatureProvider.Provide(paymentInfo.Offer.Type, paymentInfo.Tunnel).Where(x=>x.IsHighlighted).
                Select(x=>x.FeatureText).ToList();
            switch (paymentInfo.Offer.Type)
            {
                // Every non-trial type shares one shape, with titles taken from the AllFeatures
                // texts.
                case OfferType.LifeTime:
                case OfferType.SixMonth:
                case OfferType.Monthly:
                case OfferType.Yearly:
                    return new
                    {
                        inAppProductTitle = inAppMegaPackTitleTextProvider.Title,
                        megapackFeatures = offerFeatures,
                        allProductFeaturesTitle = allFeaturesGenerator.InAppCheckoutAllProductFeaturesTitle,
                        specialOffer = allFeaturesGenerator.InAppCheckoutSpecialOffer
                    };
                
                case OfferType.Weekly:
                    string oneTimeChargeDescription = String.Empty;

                    // Replaces %price% and %date% in the trial's one-time charge text with the
                    // renewal price and renewal date.
                    oneTimeChargeDescription = PatchTrialRenewInformation(
                        megapackFeatureTextProvider.InAppCheckoutFinishOneTimeChargeDescription, paymentInfo);

                    // With this toggle on, the trial-specific special offer and the general one
                    // are joined by an HTML line break. The promo, cancel and one-time charge
                    // texts are then left out.
                    if (Configuration.IsEnabled<FreeFvcConfigToggle>())
                    {
                        var specialOffer = megapackFeatureTextProvider.InappCheckoutBuyWeekTrialSpecialOffer + "<br>" +
                                          megapackFeatureTextProvider.InAppCheckoutSpecialOffer;

                        return new
                        {
                            inAppProductTitle = inAppMegaPackTitleTextProvider.Title,
                            megapackFeatures = offerFeatures,
                            allProductFeaturesTitle = megapackFeatureTextProvider.InAppCheckoutPartialProductFeaturesTitle,
                            specialOffer = specialOffer
                        };
                        
                    }

                    return new
                    {
                        inAppProductTitle = inAppMegaPackTitleTextProvider.Title,
                        megapackFeatures = offerFeatures,
                        allProductFeaturesTitle = megapackFeatureTextProvider.InAppCheckoutPartialProductFeaturesTitle,
                        specialOffer = megapackFeatureTextProvider.InAppCheckoutSpecialOffer,
                        promoDescription = megapackFeatureTextProvider.InAppCheckoutPromoDescription,
                        cancelTrialDescription = megapackFeatureTextProvider.InAppCheckoutCancelTrialDescription,
                        oneTimeChargeDescription = oneTimeChargeDescription
                    };
                default:
                    // Any other offer type throws NotSupportedException.
                    throw new NotSupportedException();
            }
        }

        private string PatchTrialRenewInformation(string source, IPaymentInfo paymentInfo)
        {
            // For an offer that is not a SubscriptionOffer this is null: the price string becomes
            // a lone space, and GetSubscriptionRenewDate then throws NullReferenceException,
            // unless source is null.
            var subscriptionOffer = paymentInfo.Offer as SubscriptionOffer;
            // The currency code and price are joined by a space, and the price is formatted with
            // invariant culture and two decimals, so a renewal price of 4.5 becomes 4.50 with a
            // dot in any locale.
            var packCurrencyRenewPrice = $"{subscriptionOffer?.Currency.ToCurrencyCode()} {subscriptionOffer?.RenewalPrice.ToString("0.00", CultureInfo.InvariantCulture)}";
            // If source is null, the null-conditional chain returns null without computing the
            // renew date.
            return source?
                .Replace("%price%", packCurrencyRenewPrice)
                .Replace("%date%", GetSubscriptionRenewDate(subscriptionOffer)
                    .ToString("d", CultureInfo.CurrentUICulture));
        }

        /// <summary>
        /// Counts from the local current time: Weekly adds 7 days, Monthly 1 month, SixMonth 6
        /// months and Yearly 1 year. Any other type returns the current time unchanged. The caller
        /// formats the result as a short date in the current UI culture.
        /// </summary>
        private DateTime GetSubscriptionRenewDate(SubscriptionOffer subscriptionOffer)
        {
            switch (subscriptionOffer.Type)
            {
                case OfferType.Yearly:
                    return DateTime.Now.AddYears(1);
                case OfferType.Monthly:
                    return DateTime.Now.AddMonths(1);
                case OfferType.SixMonth:
                    return DateTime.Now.AddMonths(6);
                case OfferType.Weekly:
                    return DateTime.Now.AddDays(7);
                default:
                    return DateTime.Now;
            }
        }
    }
}

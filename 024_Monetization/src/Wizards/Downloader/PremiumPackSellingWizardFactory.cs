/*
 * Premium-pack variant of the sale wizard factory. It fixes the pack type to Premium, sets the
 * discount offer title, and builds the discount offer as a single Premium offer covering the
 * combined FvcPremium and FvdPremium product flags. All other construction and wiring is inherited
 * from the base factory.
 */
namespace Monetization.Wizards.Downloader
{
    using Common.Features;
    using Common.DravotoDialogs;
    using Common.Models;
    using Common.Services;
    using Common.Tools;
    using Common.Tools.License;
    using Model;
    using Packs;
    using Analytics;
    using Payments;
    using Payments.PriceProvidersInterfaces;
    using Services.ReactivateKey;
    using Services.TextProviders;
    using Services.TextProviders.PackFeatures;
    using Services.TextProviders.PackForms;
    using Resources;

    public class PremiumPackSellingWizardFactory : PremiumPackSellingWizardFactoryBase
    {
        /// <summary>
        /// Every dependency is passed straight to the base. The only added value is
        /// PackType.Premium, which is inserted between discountPriceProvider and
        /// offerFeatureProvider to match the base constructor's order.
        /// </summary>
        public PremiumPackSellingWizardFactory(
            IPack pack,
            INavigator navigator,
            IOfferCurrencyProvider offerCurrencyProvider,
            IKeyValidationTextProvider keyValidationTextProvider,
            ILicenseChecker packLicenseChecker,
            INotifyDialogShower dialogShower, 
            IExecutor executor,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IPaymentSystem payPalPaymentSystem,
            IPaymentSystem fastSpringPaymentSystem, 
            IPackFormsTextProvider packFormTextProvider,
            IReactivateKeyService reactivateKeyService,
            IBusinessFeature giraffeDisplayCondition,
            IGift unlimitedDownloadsGift,
            IAnalytics analytics,
            IPaymentParametersBuilder paymentParametersBuilder,
            IFvdPackOffersFactory packOffersFactory,
            ISubscriptionPricesProvider subscriptionPricesProvider,
            IDiscountPriceProvider discountPriceProvider,
            IOfferFeatureProvider offerFeatureProvider,
            IOfferwallTunnelMap offerwallTunnelMap) 
            : base(pack, 
                  navigator, 
                  offerCurrencyProvider, 
                  keyValidationTextProvider, 
                  packLicenseChecker, 
                  dialogShower, 
                  executor,
                  keyActivationStatisticsSender,
                  payPalPaymentSystem, 
                  fastSpringPaymentSystem,
                  packFormTextProvider, 
                  reactivateKeyService,
                  giraffeDisplayCondition,
                  unlimitedDownloadsGift,
                  analytics,
                  paymentParametersBuilder,
                  packOffersFactory,
                  subscriptionPricesProvider,
                  discountPriceProvider,
                  PackType.Premium,
                  offerFeatureProvider, 
                  offerwallTunnelMap)
        {
            // Assigned after the base constructor has run. CreateInstance reads the title on each
            // call, so every wizard built by this factory uses this value.
            GiraffeOfferTitle = Monetization.CarambaForPremiumPack;
        }

        /// <summary>
        /// Called from CreateInstance with the current discount price and currency. The offer type
        /// is NotDefined, and the remaining arguments are left as null or zero.
        /// </summary>
        protected override IOffer CreateDiscountOffer(decimal discountPrice, Currency currency)
        {
            return
                new Offer(
                    discountPrice,
                    Products.FvcPremium | Products.FvdPremium,
                    PackType.Premium,
                    OfferType.NotDefined,
                    currency,
                    null,
                    decimal.Zero,
                    null,
                    decimal.Zero);
        }
    }
}

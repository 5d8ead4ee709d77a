/*
 * Builds a fully wired sale wizard for each request. Every CreateInstance call reads the current
 * currency, the ordered offers, the discount price and the discount value. It then assembles a
 * text provider, view-model factories, a UI service and a new state machine around the services
 * held by the factory. Those services come from construction and are shared by every wizard the
 * factory creates. The per-call objects and the state machine are new each time. Subclasses supply
 * the pack type through the constructor, may change the discount offer title, and decide how the
 * discount offer is built.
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
    using Packs.Downloader;
    using Analytics;
    using Payments;
    using Payments.PriceProvidersInterfaces;
    using Services;
    using Services.DesignProviders;
    using Services.ReactivateKey;
    using Services.TextProviders;
    using Services.TextProviders.PackFeatures;
    using Services.TextProviders.PackForms;
    using System.Collections.Generic;
    using Toolbox.UriTools;

    public abstract class PremiumPackSellingWizardFactoryBase : IPremiumPackSellingWizardFactory
    {
        private readonly IPack _pack;
        private readonly INavigator _navigator;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly IKeyValidationTextProvider _keyValidationTextProvider;
        private readonly ILicenseChecker _packLicenseChecker;
        private readonly INotifyDialogShower _dialogShower;
        private readonly IExecutor _executor;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly IPaymentSystem _payPalPaymentSystem;
        private readonly IPaymentSystem _fastSpringPaymentSystem;
        private readonly IPackFormsTextProvider _packFormTextProvider;
        private readonly IReactivateKeyService _reactivateKeyService;
        private readonly IBusinessFeature _giraffeForPremiumPackDisplayCondition;
        private readonly IGift _unlimitedDownloadsGift;
        private readonly IAnalytics _analytics;
        private readonly IPaymentParametersBuilder _paymentParametersBuilder;
        private readonly IFvdPackOffersFactory _packOffersFactory;
        private readonly ISubscriptionPricesProvider _subscriptionPricesProvider;
        private readonly IDiscountPriceProvider _discountPriceProvider;
        private readonly PackType _packType;
        private readonly IOfferFeatureProvider _offerFeatureProvider;
        private readonly IOfferwallTunnelMap _offerwallTunnelMap;

        /// <summary>
        /// Read when CreateInstance runs rather than captured at construction, so a value a
        /// subclass constructor sets here reaches every wizard created.
        /// </summary>
        protected string GiraffeOfferTitle { get; set; } = Resources.Monetization.CarambaForPremiumPack;

        protected PremiumPackSellingWizardFactoryBase(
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
            PackType packType,
            IOfferFeatureProvider offerFeatureProvider,
            IOfferwallTunnelMap offerwallTunnelMap)
        {
            _pack = pack;
            _navigator = navigator;
            _offerCurrencyProvider = offerCurrencyProvider;
            _keyValidationTextProvider = keyValidationTextProvider;
            _packLicenseChecker = packLicenseChecker;
            _dialogShower = dialogShower;
            _executor = executor;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _payPalPaymentSystem = payPalPaymentSystem;
            _fastSpringPaymentSystem = fastSpringPaymentSystem;
            _packFormTextProvider = packFormTextProvider;
            _reactivateKeyService = reactivateKeyService;
            _giraffeForPremiumPackDisplayCondition = giraffeDisplayCondition;
            _unlimitedDownloadsGift = unlimitedDownloadsGift;
            _analytics = analytics;
            _paymentParametersBuilder = paymentParametersBuilder;
            _packOffersFactory = packOffersFactory;
            _subscriptionPricesProvider = subscriptionPricesProvider;
            _discountPriceProvider = discountPriceProvider;
            _packType = packType;
            _offerFeatureProvider = offerFeatureProvider;
            _offerwallTunnelMap = offerwallTunnelMap;
        }

        /// <summary>
        /// The purchase form source is the only per-call input, and it is handed unchanged to the
        /// wizard.
        /// </summary>
        public IPremiumPackSellingWizard CreateInstance(FvdPremiumPackPurchaseFormSource purchaseFormSource)
        {
            // Currency, offers and discount values are fetched on each call, so a wizard shows the
            // values current at its creation and does not pick up later changes.
            Currency currency = _offerCurrencyProvider.GetCurrency();
            IEnumerable<IOffer> orderedOffers = _packOffersFactory.GetPremiumPackOffers(_subscriptionPricesProvider);
            // The same discount price feeds both the discount offer and its text provider, so the
            // displayed price matches the offer that is paid for.
            decimal unitTotalPrice = _discountPriceProvider.GetDiscountPrice();
            int discount = _discountPriceProvider.GetDiscount();
            // Delegated to the subclass, which fixes the products and pack type of the discount
            // offer.
            IOffer discountOffer = CreateDiscountOffer(unitTotalPrice, currency);
            // Combines the title, the discount value, the price and the currency sign into the
            // discount offer's text.
            var giraffeOfferTextProvider =
                new GiraffeOfferTextProvider(
                    GiraffeOfferTitle,
                    discount, 
                    unitTotalPrice, 
                    currency.ToCurrencySign());

            // Ties the discount offer to its texts, so the discount view model is built from this
            // call's offer.
            var discountOfferViewModelFactory =
                new DiscountOfferViewModelFactory(
                    discountOffer, 
                    giraffeOfferTextProvider,
                    _packFormTextProvider);

            // Gathers everything the view models need, including the ordered offers from this
            // call.
            var packViewModelsFactory =
                new PackViewModelsFactory(
                    _keyValidationTextProvider, 
                    _packFormTextProvider,
                    new DefaultOfferDesignProvider(), 
                    discountOfferViewModelFactory,
                    orderedOffers, 
                    _analytics,
                    _offerFeatureProvider,
                    _offerwallTunnelMap);

            // The UI service owns navigation and dialogs. The wizard later passes itself to it as
            // the handler for the view models.
            var packSaleUiService =
                new PackSaleUiService(
                    packViewModelsFactory, 
                    _navigator, 
                    _dialogShower);

            // Each wizard gets its own state machine built on the shared executor, so the states
            // of concurrent wizards do not mix.
            var premiumPackSellingWizard =
                new PremiumPackSellingWizard(
                    _pack, 
                    _packLicenseChecker,
                    new PremiumPackStateMachine(_executor),
                    packSaleUiService, 
                    _keyActivationStatisticsSender,
                    _payPalPaymentSystem, 
                    _fastSpringPaymentSystem,
                    _reactivateKeyService,
                    _giraffeForPremiumPackDisplayCondition, 
                    _unlimitedDownloadsGift, 
                    _analytics,
                    _paymentParametersBuilder, _packType, purchaseFormSource);
            return premiumPackSellingWizard;
        }

        /// <summary>
        /// Implemented by each pack-specific factory to build the discount offer from the current
        /// price and currency.
        /// </summary>
        protected abstract IOffer CreateDiscountOffer(decimal discountPrice, Currency currency);
    }
}

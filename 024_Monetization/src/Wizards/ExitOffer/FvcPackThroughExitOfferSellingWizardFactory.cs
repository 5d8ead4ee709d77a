/*
 * Builds a new exit-offer wizard on each call. Every call creates a fresh offer list, text
 * provider, view models, UI service and state machine, while the services stored at construction
 * are passed through to the wizard unchanged. Currency and the offer are read when CreateInstance
 * runs, so a change in either only affects wizards created afterwards.
 */
using Analytics;
using Common.Experiments.Tools;
using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
using Common.Interfaces;
using Monetization.Packs;
using Monetization.Packs.ExitOffer;
using Monetization.Payments;
using Monetization.Payments.PriceProvidersInterfaces;
using Monetization.Services.KeyAutoActivation;
using Monetization.Services.KingLevel;
using Monetization.Services.ReactivateKey;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.KingLevel;
using Common.Models;

namespace Monetization.Wizards.ExitOffer
{
    public class FvcPackThroughExitOfferSellingWizardFactory : IPackThroughExitOfferSellingWizardFactory
    {
        /// <summary>
        /// All fields are set once in the constructor and only read in CreateInstance, so calls to
        /// CreateInstance do not change this factory.
        /// </summary>
        private readonly IPack _pack;
        private readonly IAnalytics _analytics;
        private readonly INavigator _navigator;
        private readonly IUnlimitedPriceProvider _unlimitedPriceProvider;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly IKeyValidationTextProvider _keyValidationTextProvider;
        private readonly ILicenseChecker _premiumPackLicenseChecker;
        private readonly INotifyDialogShower _dialogShower;
        private readonly IExecutor _executor;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly IPaymentSystem _payPalPaymentSystem;
        private readonly IPaymentSystem _fastSpringPaymentSystem;
        /// <summary>
        /// Stored only to be handed on to the wizard's constructor.
        /// </summary>
        private readonly IPaymentSystem _paddlePaymentSystem;
        private readonly IReactivateKeyService _reactivateKeyService;
        private readonly IExitOfferEventsFactory _exitOfferEventsFactory;
        private readonly IPackOffersFactory _packOffersFactory;
        private readonly IExtendablePaymentParametersBuilder _paymentParametersBuilder;
        private readonly IAutoActivationService _autoActivationService;
        private readonly IDiscountAmountProvider _discountAmountProvider;
        private readonly INotifier _succeededPurchaseProvider;
        private readonly IOfferwallTunnelMap _offerwallTunnelMap;

        public FvcPackThroughExitOfferSellingWizardFactory(IPack pack,
            IAnalytics analytics,
            INavigator navigator,
            IUnlimitedPriceProvider unlimitedPriceProvider,
            IOfferCurrencyProvider offerCurrencyProvider,
            IKeyValidationTextProvider keyValidationTextProvider,
            ILicenseChecker premiumPackLicenseChecker,
            INotifyDialogShower dialogShower,
            IExecutor executor,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IPaymentSystem payPalPaymentSystem,
            IPaymentSystem fastSpringPaymentSystem,
            IPaymentSystem paddlePaymentSystem,
            IReactivateKeyService reactivateKeyService,
            IExitOfferEventsFactory exitOfferEventsFactory,
            IPackOffersFactory packOffersFactory,
            IExtendablePaymentParametersBuilder paymentParametersBuilder,
            IAutoActivationService autoActivationService,
            IDiscountAmountProvider discountAmountProvider,
            INotifier succeededPurchaseProvider, 
            IOfferwallTunnelMap offerwallTunnelMap)
        {
            _pack = pack;
            _analytics = analytics;
            _navigator = navigator;
            _unlimitedPriceProvider = unlimitedPriceProvider;
            _offerCurrencyProvider = offerCurrencyProvider;
            _keyValidationTextProvider = keyValidationTextProvider;
            _premiumPackLicenseChecker = premiumPackLicenseChecker;
            _dialogShower = dialogShower;
            _executor = executor;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _payPalPaymentSystem = payPalPaymentSystem;
            _fastSpringPaymentSystem = fastSpringPaymentSystem;
            _paddlePaymentSystem = paddlePaymentSystem;
            _reactivateKeyService = reactivateKeyService;
            _exitOfferEventsFactory = exitOfferEventsFactory;
            _packOffersFactory = packOffersFactory;
            _paymentParametersBuilder = paymentParametersBuilder;
            _autoActivationService = autoActivationService;
            _discountAmountProvider = discountAmountProvider;
            _succeededPurchaseProvider = succeededPurchaseProvider;
            _offerwallTunnelMap = offerwallTunnelMap;
        }

        public IPackThroughExitOfferSellingWizard CreateInstance()
        {
            // Currency is read first because the text provider built below formats with it.
            var currency = _offerCurrencyProvider.GetCurrency();

            // Only one offer is ever added, so the view models receive a list with a single
            // element.
            var offers = new System.Collections.Generic.List<IOffer>();

            // The price and discount providers are passed on rather than read here; the offer
            // factory uses them to build the offer.
            var premiumPackThroughExitOffer = _packOffersFactory.GetPackThroughExitOffer(_unlimitedPriceProvider, _discountAmountProvider);
            offers.Add(premiumPackThroughExitOffer);
            
            var exitOfferTextProvider = new ExitOfferTextProvider(currency);

            var exitOfferViewModelsFactory = new ExitOfferViewModelsFactory(_keyValidationTextProvider, exitOfferTextProvider, offers, false);

            // The UI service wraps the new view models together with the shared navigator and
            // dialog shower, and the wizard later initializes it with itself as the handler.
            var packSaleUiService = new ExitOfferSaleUiService(exitOfferViewModelsFactory, _navigator, _dialogShower);

            // Each wizard gets its own machine starting at Initial, so wizards never share state;
            // the wizard's Start then fires OfferShow from this state.
            var stateMachine = new ExitOfferSaleStateMachine(_executor, ExitOfferSellingState.Initial);

            // The argument order must match the wizard constructor exactly, because the three
            // payment systems share one type and a swap would still compile.
            return new FvcPackThroughExitOfferSellingWizard(_pack, _analytics, _premiumPackLicenseChecker, stateMachine, packSaleUiService, _keyActivationStatisticsSender,
                _payPalPaymentSystem, _fastSpringPaymentSystem, _paddlePaymentSystem, _reactivateKeyService, _exitOfferEventsFactory, _paymentParametersBuilder, _autoActivationService, _succeededPurchaseProvider, _offerwallTunnelMap);
        }
    }
}

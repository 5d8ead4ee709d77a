/*
 * Builds a selling wizard for the mega pack everywhere product, one per purchase form source, from
 * services injected once into the constructor. The constructor only stores its dependencies. Each
 * CreateInstance call records the source in the offerwall tunnel map. It then prices a discount
 * subscription offer from the subscription price provider and wraps it in text, design and view
 * model factories. Those feed a PackSaleUiService, which goes with the stored services and a new
 * state machine into the returned wizard. The tunnel map instance is shared by the view model
 * factory and the wizard.
 */
using Analytics;
using Common.Experiments.Tools;
using Common.DravotoDialogs;
using Common.Models;
using Common.Services;
using Common.Tools.License;
using Monetization.Packs;
using Monetization.Packs.Mega;
using Monetization.Payments;
using Monetization.Payments.PriceProvidersInterfaces;
using Monetization.Services;
using Monetization.Services.AnalyticsSenders;
using Monetization.Services.KeyAutoActivation;
using Monetization.Services.ReactivateKey;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.WebOffer;
using Monetization.Wizards.Mega;
using Common.Tools;
using Common;
using Common.Features;
using Monetization.Services.DesignProviders;
using Monetization.Services.TextProviders.PackForms;
using SplitTesting;
using Common.Interfaces;

namespace Monetization.Wizards.Mega
{
	/// <summary>
	/// Represents mega pack everywhere selling wizard factory
	/// </summary>
	public class MegaPackEverywhereSellingWizardFactory : IMegaPackSellingWizardFactory
	{
		private readonly Packs.IPack _megaPack;
		private readonly INavigator _navigator;	
		private readonly ISubscriptionPricesProvider _subscriptionPricesProvider;
		private readonly IOfferCurrencyProvider _offerCurrencyProvider;
		private readonly IKeyValidationTextProvider _keyValidationTextProvider;
		private readonly ILicenseChecker _megaPackLicenseChecker;
		private readonly INotifyDialogShower _dialogShower;
		private readonly IExecutor _asyncExecutor;
		private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
		private readonly IAnalytics _analytics;
		/// <summary>
		/// Three fields share IPaymentSystem, so only their order in the constructor and in the
		/// wizard call tells PayPal, FastSpring and Paddle apart.
		/// </summary>
		private readonly IPaymentSystem _payPalPaymentSystem;
		private readonly IPaymentSystem _fastSpringPaymentSystem;
		private readonly IPaymentSystem _paddlePaymentSystem;
		private readonly IReactivateKeyService _reactivateKeyService;
		/// <summary>
		/// Not evaluated here; it is handed unchanged to each wizard created.
		/// </summary>
		private readonly IBusinessFeature _giraffeDisplayCondition;
		private readonly IPackOffersFactory _packOffersFactory;
		private readonly IOfferAnalyticsSender _offerAnalyticsSender;
		private readonly IExtendablePaymentParametersBuilder _paymentsParametersBuilder;
		private readonly IDiscountOfferAnalyticsSender _discountOfferAnalyticsSender;
		private readonly IAutoActivationService _autoActivationService;
		private readonly ApplicationSettings _applicationSettings;
		private readonly IPaymentSessionIdProvider _paymentSessionIdProvider;
		private readonly INotifier _succeededPurchaseObserver;
		private readonly IOfferwallTunnelMap _offerwallTunnelMap;
		private readonly IWebOfferService _webOfferService;
		private readonly IOfferFeatureProvider _offerFeatureProvider;

		/// <summary>
		/// The payment system parameters have one type, so a caller that swaps them still compiles.
		/// Each system would then be wired to the wrong field without any error.
		/// </summary>
		public MegaPackEverywhereSellingWizardFactory(
			Packs.IPack megaPack,
			INavigator navigator,
			ISubscriptionPricesProvider subscriptionPricesProvider,
			IOfferCurrencyProvider offerCurrencyProvider,
			IKeyValidationTextProvider keyValidationTextProvider,
			ILicenseChecker megaPackLicenseChecker,
			INotifyDialogShower dialogShower,
			IExecutor asyncExecutor,
			IKeyActivationStatisticsSender keyActivationStatisticsSender,
			IAnalytics analytics,
			IPaymentSystem payPalPaymentSystem,
			IPaymentSystem fastSpringPaymentSystem,
			IPaymentSystem paddlePaymentSystem,
			IReactivateKeyService reactivateKeyService,
			IBusinessFeature giraffeDisplayCondition,
			IPackOffersFactory packOffersFactory,
			IOfferAnalyticsSender offerAnalyticsSender,
			IExtendablePaymentParametersBuilder paymentsParametersBuilder,
			IDiscountOfferAnalyticsSender discountOfferAnalyticsSender,
			IAutoActivationService autoActivationService,
			ApplicationSettings applicationSettings,
			IPaymentSessionIdProvider paymentSessionIdProvider,
			INotifier succeededPurchaseObserver,
			IOfferwallTunnelMap offerwallTunnelMap,
			IWebOfferService webOfferService,
			IOfferFeatureProvider offerFeatureProvider)
		{
			_megaPack = megaPack;
			_navigator = navigator;
			_subscriptionPricesProvider = subscriptionPricesProvider;
			_offerCurrencyProvider = offerCurrencyProvider;
			_keyValidationTextProvider = keyValidationTextProvider;
			_megaPackLicenseChecker = megaPackLicenseChecker;
			_dialogShower = dialogShower;
			_asyncExecutor = asyncExecutor;
			_keyActivationStatisticsSender = keyActivationStatisticsSender;
			_analytics = analytics;
			_payPalPaymentSystem = payPalPaymentSystem;
			_fastSpringPaymentSystem = fastSpringPaymentSystem;
			_paddlePaymentSystem = paddlePaymentSystem;
			_reactivateKeyService = reactivateKeyService;
			_giraffeDisplayCondition = giraffeDisplayCondition;
			_packOffersFactory = packOffersFactory;
			_offerAnalyticsSender = offerAnalyticsSender;
			_paymentsParametersBuilder = paymentsParametersBuilder;
			_discountOfferAnalyticsSender = discountOfferAnalyticsSender;
			_autoActivationService = autoActivationService;
			_applicationSettings = applicationSettings;
			_paymentSessionIdProvider = paymentSessionIdProvider;
			_succeededPurchaseObserver = succeededPurchaseObserver;
			_offerwallTunnelMap = offerwallTunnelMap;
			_webOfferService = webOfferService;
			_offerFeatureProvider = offerFeatureProvider;
		}

		/// <summary>
		/// Injected services are reused across calls. The text providers, design provider, offer,
		/// view model factories, UI service and state machine are new for every call.
		/// </summary>
		public IMegaPackSellingWizard CreateInstance(MegaPackPurchaseFormSource purchaseFormSource)
		{
			// This runs first so the map already holds this call's source when the same instance
			// reaches PackViewModelsFactory and the wizard below.
			_offerwallTunnelMap.SetSource(purchaseFormSource);

			var megaPackEverywhereFormsTextProvider = new MegaPackEverywhereTrialFormsTextProvider();
			var designProvider = this.GetDesignProviderBySource();

			var currency = _offerCurrencyProvider.GetCurrency();
			// The offer list and the discount offer below both come from the same subscription
			// price provider, so their prices share one source.
			var offers = _packOffersFactory.GetMegaPackEverywhereOffers(_subscriptionPricesProvider);

			// A direct cast rather than "as". If the injected provider does not also implement
			// IDiscountPriceProvider, this throws InvalidCastException and no wizard is built.
			var discountPriceProvider = (IDiscountPriceProvider) _subscriptionPricesProvider;

			var megaProSale = GetMegaPackSale();
		
			// The offer is priced at the provider's discount price before VAT, in the currency
			// read above. It is typed as a discount subscription for the mega pack everywhere
			// product.
			var offer = new Offer(
				priceExVat: discountPriceProvider.GetDiscountPrice(),
				product: megaProSale,
				packType: PackType.MegaPackEverywhere,
				offerType: OfferType.DiscountSubscription,
				currency: currency);

			// The headline resource depends on whether the ImprovedOffers split test is enabled.
			// Discount and discount price are read from the provider again. The currency sign
			// comes from the same currency as the offer, so the banner and the offer agree.
			var timeLimitedDealTextProvider = new GiraffeOfferTextProvider(
					SplitTesting.Tests.ImprovedOffers.IsEnabled ? Resources.Monetization.DealOfTheDayWS608 : Resources.Monetization.CarambaForMegaPackEverywhere,
					discountPriceProvider.GetDiscount(), 
					discountPriceProvider.GetDiscountPrice(),
					currencySign: currency.ToCurrencySign());

			// The forms text provider created at the top is passed here and again to
			// PackViewModelsFactory, so both use one instance.
			var offerViewModelFactory = new DiscountOfferViewModelFactory(
				offer,
				timeLimitedDealTextProvider,
				megaPackEverywhereFormsTextProvider);

			var packSaleViewModelsFactory = new PackViewModelsFactory(
				keyValidationTextProvider: _keyValidationTextProvider,
				packTrialFormsTextProvider: megaPackEverywhereFormsTextProvider,
				offerDesignProvider: designProvider,
				discountOfferViewModelFactory: offerViewModelFactory,
				offers: offers,
				analytics: _analytics,
                offerFeatureProvider: _offerFeatureProvider,
                offerwallTunnelMap: _offerwallTunnelMap);

			// The UI layer combines the view model factory with the shared navigator and dialog
			// shower. The wizard receives it rather than the factories themselves.
			var packSaleUiService = new PackSaleUiService(
						packSaleViewModelsFactory,
						_navigator,
						_dialogShower);

			// Arguments are positional. The wizard gets a fresh state machine in the Initial state
			// on the async executor, plus the purchase form source for this call.
			return new MegaPackEverywhereSellingWizard(
				_megaPack,
				_megaPackLicenseChecker,
				new MegaPackEverywhereStateMachine(_asyncExecutor, MegaPackEverywhereSellingState.Initial),
				packSaleUiService,
				_webOfferService,
				_keyActivationStatisticsSender,
				_analytics,
				_payPalPaymentSystem,
				_fastSpringPaymentSystem,
				_paddlePaymentSystem,
				_reactivateKeyService,
				_giraffeDisplayCondition,
				_offerAnalyticsSender,
				_paymentsParametersBuilder,
				purchaseFormSource,
				_discountOfferAnalyticsSender,
				_autoActivationService,
				_applicationSettings,
				_paymentSessionIdProvider,
				_succeededPurchaseObserver,
                _offerwallTunnelMap);
		}

		/// <summary>
		/// Takes no input and returns Products.MegaPackEverywhere on every call.
		/// </summary>
		private static Products GetMegaPackSale()
		{
			return Products.MegaPackEverywhere;
		}

		/// <summary>
		/// Takes no source argument and returns a new MegaPackEverywhereOfferDesignProvider on
		/// every call, whatever the purchase form source.
		/// </summary>
		private IOfferDesignProvider GetDesignProviderBySource()
		{
			return new MegaPackEverywhereOfferDesignProvider();
		}
	}
}

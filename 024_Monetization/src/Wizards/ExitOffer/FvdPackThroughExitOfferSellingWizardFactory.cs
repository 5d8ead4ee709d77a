/*
 * Builds exit-offer selling wizards for one pack and product. The constructor only stores the
 * injected services. Each CreateInstance call makes a fresh wizard with its own single-offer list,
 * text provider, UI service and state machine starting at Initial. The offer uses the current
 * unlimited price and currency and is typed as a premium-pack exit offer. Every wizard is tagged
 * "FVD" and gets no in-app payment system.
 */
namespace Monetization.Wizards.ExitOffer
{
	using System.Collections.Generic;
	using Analytics;
	using Common.CustomDialogs;
	using Common.DravotoDialogs;
	using Common.Models;
	using Common.Services;
	using Common.Tools;
	using Common.Tools.License;
	using Packs;
	using Packs.Downloader;
	using Payments;
	using Payments.PriceProvidersInterfaces;
	using Services;
	using Services.KingLevel;
	using Services.TextProviders;
	using Services.TextProviders.KingLevel;

	public class FvdPackThroughExitOfferSellingWizardFactory : IPackThroughExitOfferSellingWizardFactory
	{
		private readonly IPack _pack;
		/// <summary>
		/// Becomes the offer's product. The pack type stays PremiumPack whatever product is set
		/// here.
		/// </summary>
		private readonly Products _product;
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
		private readonly Services.ReactivateKey.IReactivateKeyService _reactivateKeyService;
		private readonly IExitOfferEventsFactory _exitOfferEventsFactory;

		public FvdPackThroughExitOfferSellingWizardFactory(IPack pack,
		                                                Products product,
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
		                                                Services.ReactivateKey.IReactivateKeyService reactivateKeyService,
		                                                IExitOfferEventsFactory exitOfferEventsFactory)
		{
			_pack = pack;
			_product = product;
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
			_reactivateKeyService = reactivateKeyService;
			_exitOfferEventsFactory = exitOfferEventsFactory;
		}

		/// <summary>
		/// Price and currency are read on every call, so a change between calls shows up only in
		/// wizards created afterwards.
		/// </summary>
		public IPackThroughExitOfferSellingWizard CreateInstance()
		{
			var currency = _offerCurrencyProvider.GetCurrency();
			var offer = new Offer(_unlimitedPriceProvider.GetUnlimitedPrice(), _product, PackType.PremiumPack, OfferType.ExitOffer, currency);

			// The view models receive exactly one offer, so the PayPal and card buttons can only
			// carry this offer back to the wizard.
			var offers = new List<IOffer>() { offer };

			var keyTexts = new KingLevelFormsTextProvider();

			// The navigator and dialog shower are shared by all instances; the view-model factory
			// and its offer list are new per call.
			var packSaleUiService = new ExitOfferSaleUiService(
				new KingLevelExitOfferSaleViewModelsFactory(_keyValidationTextProvider, keyTexts, offers, false),
				_navigator, _dialogShower);

			// Arguments are positional. The null fills the wizard's inAppFastSpringPaymentSystem
			// slot, and "FVD" fails the wizard's "FVC" check, so its extra PayPal analytics event
			// is never sent.
			return new FvdPackThroughExitOfferSellingWizard(_pack, _analytics, _premiumPackLicenseChecker,
			                                            new ExitOfferSaleStateMachine(_executor, ExitOfferSellingState.Initial), packSaleUiService,
			                                            _keyActivationStatisticsSender, _payPalPaymentSystem,
			                                            _fastSpringPaymentSystem, null, DotNetFrameworkVersionChecker.Instance,
			                                            new AlwaysNotCompatibleCompatibilityChecker(), _reactivateKeyService, _exitOfferEventsFactory,
			                                            "FVD");
		}
	}
}

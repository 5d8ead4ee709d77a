/*
 * Configures the shared premium-pack selling wizard base for the remove-branding pack. The
 * constructor passes its services straight through to the base, fixes the pack type to
 * RemoveBranding and sets the title used for the offer. It overrides one creation hook, so any
 * discount offer the base builds becomes an exit offer for the RemoveBranding product, at the
 * price and currency the base supplies.
 */
namespace Monetization.Wizards.Downloader
{
	using Analytics;
	using Common.DravotoDialogs;
	using Common.Models;
	using Common.Services;
	using Common.Tools;
	using Common.Tools.License;
	using Common.Features;
	using Model;
	using Packs;
	using Payments;
	using Payments.PriceProvidersInterfaces;
	using Services.ReactivateKey;
	using Services.TextProviders;
	using Services.TextProviders.PackFeatures;
	using Services.TextProviders.PackForms;

	public class FvdRemoveBrandingPackSellingWizardFactory : PremiumPackSellingWizardFactoryBase
	{
		/// <summary>
		/// Every parameter goes to the base unchanged. PackType.RemoveBranding is inserted between
		/// discountPriceProvider and offerFeatureProvider, so a new parameter has to keep the base
		/// constructor's argument order.
		/// </summary>
		public FvdRemoveBrandingPackSellingWizardFactory(IPack pack,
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
			: base(pack, navigator, offerCurrencyProvider, keyValidationTextProvider, packLicenseChecker, dialogShower, executor, keyActivationStatisticsSender, payPalPaymentSystem, fastSpringPaymentSystem, packFormTextProvider, reactivateKeyService, giraffeDisplayCondition, unlimitedDownloadsGift, analytics, paymentParametersBuilder, packOffersFactory, subscriptionPricesProvider, discountPriceProvider, PackType.RemoveBranding, offerFeatureProvider, offerwallTunnelMap)
		{
			// Set after the base constructor has finished, so this value replaces anything the
			// base assigned to the title during construction.
			GiraffeOfferTitle = Monetization.Resources.Monetization.CarambaForRemoveBrandingPack;
		}

		protected override IOffer CreateDiscountOffer(decimal discountPrice, Currency currency)
		{
			// The price and currency are used as given, with no rounding or check here. For
			// example, discountPrice 9.99 with currency C gives a RemoveBranding exit offer of
			// 9.99 in C.
			return new Offer(discountPrice, Products.RemoveBranding, PackType.RemoveBranding, OfferType.ExitOffer, currency);
		}
	}
}

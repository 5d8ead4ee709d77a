/*
 * King-level variant of the gold pack, offering one price passed in at construction, paid by
 * PayPal or card from a single payment factory. It reuses GoldPack's protected services and the
 * base install path. It overrides CreateInstallViewModelsFactory to build a
 * KingLevelViewModelsFactory around an on-exit activation view model.
 */
using System;
using System.Globalization;
using Common.Monetization;
using Common.Services;
using Common.Tools;
using Common.Tools.LicenseValidation;
using Common.Tools.Web;
using GAnalytics;
using GAnalytics.Common;
using Monetization.Payments;
using Monetization.Services.ReactivateKey;
using VideoConverter.Monetization;
using VideoConverter.Services;
using VideoConverter.Tools;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.Views;
using ValidatorsFactory = Common.Tools.LicenseValidation.ValidatorsFactory;

namespace VideoConverter.Models.Packs
{
	internal class KingLevelPack : GoldPack
	{
	    /// <summary>
	    /// The price given to the on-exit activation view model in place of a default pack price.
	    /// </summary>
	    private readonly double _kingLevelOnExitPrice;
	    /// <summary>
	    /// Kept here as well because the GoldPack copies of these three dependencies are private.
	    /// </summary>
	    private readonly ILicenseKeySetter _licenseKeySetter;
	    private readonly IAnalyticsCollectorProvider _analyticsCollectorProvider;
	    private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;

	    /// <summary>
	    /// The one-year and unlimited payment factories are passed to GoldPack as null; the builder
	    /// in this class reads only PaymentFactory, and GoldPack's builder, which reads them, is
	    /// overridden.
	    /// </summary>
	    public KingLevelPack(
            double kingLevelOnExitPrice,
            IPaymentFactory paymentFactory,
            IPaymentCheckerFactory paymentCheckerFactory,
            PackTwoPricesProvider packPackPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider,
            ILicenseKeySetter licenseKeySetter,
            global::Analytics.IAnalytics analytics,
            IAnalyticsCollectorProvider analyticsCollectorProvider,
            AnalyticsCollectorBase bannedKeysAnalyticsCollector,
	        IEnvironmentProvider environmentProvider,
            CultureInfo cultureInfo,
	        IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IPackOfferViewFactory packOfferViewFactory,
            IReactivateKeyService reactivateKeyService)
            : base(
                paymentFactory, 
                null, 
                null, 
                paymentCheckerFactory, 
                packPackPricesProvider, 
                offerCurrencyProvider, 
                analytics, 
                analyticsCollectorProvider,
                bannedKeysAnalyticsCollector,
                licenseKeySetter,
                environmentProvider,
                cultureInfo,
                keyActivationStatisticsSender,
                packOfferViewFactory,
                reactivateKeyService)
	    {
	        _kingLevelOnExitPrice = kingLevelOnExitPrice;
	        _licenseKeySetter = licenseKeySetter;
	        _analyticsCollectorProvider = analyticsCollectorProvider;
	        _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
	    }

	    /// <summary>
	    /// Same steps as GoldPack.Install; since CreateInstallViewModelsFactory is virtual, the
	    /// override below would be called either way.
	    /// </summary>
	    public override void Install(string eventSource, object owner = null)
		{
			var viewModelsFactory = CreateInstallViewModelsFactory(eventSource);
			InstallInternal(viewModelsFactory, owner);
		}

		protected override Func<Action<ViewModels.ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(string eventSource)
		{
			// Both payment objects are created once per call and shared by every factory the
			// returned function builds.
			var goldpack2PackPayPal = PaymentFactory.GetPayPalPayment();
			var goldpack2PackFastSpring = PaymentFactory.GetCardWebPayment();

			var notifyDialogShower = new CommonNotifyDialogShower(
				new NotifyGoldPackDialogShower(),
                new NotifySuperSalePackDialogShower(),
                ValidatorsFactory.CreateSuperSalePackKeyValidator());

            // Unlike GoldPack's builder, this factory receives no prices provider or currency
            // provider, and each call makes a new activation view model, payment checker and
            // collector instances.
            return
				setNextViewModel =>
                    new KingLevelViewModelsFactory(
						new PaymentActivationViewModelOnExitKingLevel(
							_kingLevelOnExitPrice,
							new UrlOpener(), MinimalDonateInDollars,
							_analyticsCollectorProvider.GetInstance(),
							notifyDialogShower, 
                            PaymentCheckerFactory.CreateInstance(),
							KeyActivationStatisticsSender,
                            _licenseKeySetter, EnvironmentProvider), 
						setNextViewModel, 
						_analyticsCollectorProvider.GetInstance(),
                        eventSource, 
						new DefaultProcessStarter(),
                        _bannedKeysAnalyticsCollector,
						goldpack2PackPayPal, 
						goldpack2PackFastSpring,
						CultureInfo,
						MiroVia.WndNameInstallGoldPack,
                        ReactivateKeyService);
        }
	}
}

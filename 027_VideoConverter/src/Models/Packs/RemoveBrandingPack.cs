/*
 * Configures the remove-branding pack's purchase flow on top of GoldPack. Install asks
 * CreateInstallViewModelsFactory for a factory that takes a callback, then hands it to the
 * inherited InstallInternal, which decides when to call it. That factory wires the two-price
 * remove-branding view models to one-year and unlimited PayPal and card payments, to price and
 * currency providers, to key activation and reactivation services, and to analytics. Most
 * dependencies go to the base constructor and are read back through inherited members, and four
 * are also kept in fields here.
 */
using System;
using System.Dynamic;
using System.Globalization;
using Analytics;
using Analytics.Events.FVC;
using Common.Features;
using Common.Models;
using Common.Monetization;
using Common.Services;
using Common.Tools;
using Common.Tools.LicenseValidation;
using Common.Tools.Web;
using ViewModelBase = VideoConverter.ViewModels.ViewModelBase;
using GAnalytics;
using GAnalytics.Common;
using Monetization.Payments;
using Monetization.Services.ReactivateKey;
using VideoConverter.Features;
using VideoConverter.Services;
using VideoConverter.Tools;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.ViewModels.Packs.Install.Wizard;
using VideoConverter.Views;

namespace VideoConverter.Models.Packs
{
    public class RemoveBrandingPack : GoldPack
    {
        /// <summary>
        /// Held only here, because the base constructor does not receive it.
        /// </summary>
        private readonly IAnalyticsCollector _analyticCollector;
        private readonly IAnalyticsCollectorProvider _analyticsCollectorProvider;
        private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;
        private readonly ILicenseKeySetter _licenseKeySetter;

        public override void Install(string eventSource, object owner = null)
        {
            // Built on each Install call, so each install gets its own dialog shower and its own
            // payment lookups.
            Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> packInstallViewModelsFactory = CreateInstallViewModelsFactory(eventSource);
            InstallInternal(packInstallViewModelsFactory, owner);
        }

        protected override Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(string eventSource)
        {
            // Created once per factory, then shared by every view model set that the returned
            // callback builds.
            CommonNotifyDialogShower commonNotifyDialogShowerMonetizationTwoPrices = new CommonNotifyDialogShower(new NotifyRemoveBrandingDialogShower(), new NotifySuperSalePackDialogShower(), ValidatorsFactory.CreateSuperSalePackKeyValidator());
            // Payments are requested from the inherited factories here, before the callback
            // exists, and the callback captures them.
            var unlimitedPayPalWebPayment = UnlimitedPaymentFactory.GetPayPalPayment();
            var unlimitedCardWebPayment = UnlimitedPaymentFactory.GetCardWebPayment();

            var oneYearPayPalWebPayment = OneYearPaymentFactory.GetPayPalPayment();
            var oneYearCardWebPayment = OneYearPaymentFactory.GetCardWebPayment();

            // Each invocation builds a new view models factory bound to the given setNextViewModel
            // and asks the collector provider for an instance twice. The 2 sits in the argument
            // position where UnblockMP3Pack passes its minimal donation constant to the same
            // PaymentActivationViewModelGoldPack constructor.
            return setNextViewModel => new TwoPricesRemoveBrandingViewModelsFactory(
                new PaymentActivationViewModelGoldPack(DefaultPackPrices.RemoveBrandingPack, new UrlOpener(), 2, _analyticsCollectorProvider.GetInstance(), commonNotifyDialogShowerMonetizationTwoPrices, PaymentCheckerFactory.CreateInstance(), KeyActivationStatisticsSender, _licenseKeySetter, EnvironmentProvider),
                setNextViewModel,
                _analyticsCollectorProvider.GetInstance(),
                new DefaultProcessStarter(),
                _bannedKeysAnalyticsCollector,
                PackPricesProvider,
                OfferCurrencyProvider,
                unlimitedPayPalWebPayment,
                unlimitedCardWebPayment,
                oneYearPayPalWebPayment,
                oneYearCardWebPayment,
                MiroVia.WndNameInstallRemoveBranding,
                _analyticCollector,
                CultureInfo,
                ReactivateKeyService);
        }

        public RemoveBrandingPack(IPaymentFactory paymentFactory, IPaymentFactory oneYearPaymentFactory,
            IPaymentFactory unlimitedPaymentFactory, IPaymentCheckerFactory paymentCheckerFactory,
            PackTwoPricesProvider packPricesProvider, IOfferCurrencyProvider offerCurrencyProvider, IAnalytics analytics,
            IAnalyticsCollector analyticCollector, IAnalyticsCollectorProvider analyticsCollectorProvider, AnalyticsCollectorBase bannedKeysAnalyticsCollector,
            ILicenseKeySetter licenseKeySetter, IEnvironmentProvider environmentProvider, CultureInfo cultureInfo,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IPackOfferViewFactory packOfferViewFactory,
            IReactivateKeyService reactivateKeyService)
            : base(paymentFactory, oneYearPaymentFactory, unlimitedPaymentFactory, paymentCheckerFactory,
                packPricesProvider, offerCurrencyProvider, analytics, analyticsCollectorProvider, bannedKeysAnalyticsCollector,
                licenseKeySetter, environmentProvider, cultureInfo, keyActivationStatisticsSender,
                packOfferViewFactory, reactivateKeyService)
        {
            // These four fields are the ones CreateInstallViewModelsFactory uses directly; the
            // other dependencies are read through inherited members.
            _analyticCollector = analyticCollector;
            _analyticsCollectorProvider = analyticsCollectorProvider;
            _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
            _licenseKeySetter = licenseKeySetter;
        }
    }
}

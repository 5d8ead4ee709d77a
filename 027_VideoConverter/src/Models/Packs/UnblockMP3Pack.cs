/*
 * Configures the MP3 unblocking pack on GoldPack in the same way as the remove-branding pack.
 * Install gets a factory that takes a callback from CreateInstallViewModelsFactory and hands it to
 * the inherited InstallInternal. The view models use the gold-pack notify dialog, the
 * UnblockMp3Pack default prices, a minimal donation of 1 and this pack's window name, and they
 * also receive eventSource. All constructor arguments go to the base, and four are also kept in
 * fields for building the view models.
 */
using System;
using System.Globalization;
using Common.Features;
using Common.Models;
using Common.Monetization;
using Common.Services;
using Common.Tools;
using Common.Tools.LicenseValidation;
using Common.Tools.Web;
using Common.ViewModels;
using Analytics;
using GAnalytics;
using GAnalytics.Common;
using Monetization.Payments;
using Monetization.Services.ReactivateKey;
using VideoConverter.Services;
using VideoConverter.Tools;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.Views;

namespace VideoConverter.Models.Packs
{
    public class UnblockMP3Pack : GoldPack
    {
        /// <summary>
        /// These repeat base arguments so that CreateInstallViewModelsFactory can pass them on
        /// directly.
        /// </summary>
        private readonly ILicenseKeySetter _licenseKeySetter;
        private readonly IAnalyticsCollectorProvider _analyticsCollectorProvider;
        private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;

        /// <summary>
        /// Protected, so subclasses see the same value, and it goes to the payment activation view
        /// model as its minimal donation.
        /// </summary>
        protected const int _minimalDonateInDollars = 1;

        public UnblockMP3Pack(IPaymentFactory paymentFactory, IPaymentFactory oneYearPaymentFactory,
            IPaymentFactory unlimitedPaymentFactory, IPaymentCheckerFactory paymentCheckerFactory,
            PackTwoPricesProvider packPricesProvider, IOfferCurrencyProvider offerCurrencyProvider,
            ILicenseKeySetter licenseKeySetter, IAnalytics analytics, IAnalyticsCollectorProvider analyticsCollectorProvider, AnalyticsCollectorBase bannedKeysAnalyticsCollector,
            IEnvironmentProvider environmentProvider, CultureInfo cultureInfo, IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IPackOfferViewFactory packOfferViewFactory, IReactivateKeyService reactivateKeyService)
            : base(paymentFactory, oneYearPaymentFactory, unlimitedPaymentFactory, paymentCheckerFactory,
                packPricesProvider, offerCurrencyProvider, analytics, analyticsCollectorProvider, bannedKeysAnalyticsCollector,
                licenseKeySetter, environmentProvider, cultureInfo, keyActivationStatisticsSender,
                packOfferViewFactory, reactivateKeyService)
        {
            _licenseKeySetter = licenseKeySetter;
            _analyticsCollectorProvider = analyticsCollectorProvider;
            _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
        }

        protected override Func<Action<ViewModels.ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(string eventSource)
        {
            // One shower per call, shared by every view model set that the returned callback
            // builds.
            var commonNotifyDialogShowerMonetizationTwoPrices = new CommonNotifyDialogShower(new NotifyGoldPackDialogShower(), new NotifySuperSalePackDialogShower(), ValidatorsFactory.CreateSuperSalePackKeyValidator());
            // Payments are fetched now and captured by the callback, so every invocation reuses
            // these same four objects.
            var oneYearPayPalWebPayment = OneYearPaymentFactory.GetPayPalPayment();
            var oneYearCardWebPayment = OneYearPaymentFactory.GetCardWebPayment();
            var unlimitedPayPalWebPayment = UnlimitedPaymentFactory.GetPayPalPayment();
            var unlimitedCardWebPayment = UnlimitedPaymentFactory.GetCardWebPayment();

            // Each invocation makes a new view models factory for the given setNextViewModel, and
            // unlike the remove-branding pack it passes eventSource through.
            return setNextViewModel => new TwoPricesPackUnblockMP3ViewModelsFactory(
                new PaymentActivationViewModelGoldPack(DefaultPackPrices.UnblockMp3Pack, new UrlOpener(), _minimalDonateInDollars, _analyticsCollectorProvider.GetInstance(), commonNotifyDialogShowerMonetizationTwoPrices,PaymentCheckerFactory.CreateInstance(), _keyActivationStatisticsSender, _licenseKeySetter, EnvironmentProvider),
                setNextViewModel, _analyticsCollectorProvider.GetInstance(), eventSource, new DefaultProcessStarter(), _bannedKeysAnalyticsCollector, PackPricesProvider, OfferCurrencyProvider,
                unlimitedPayPalWebPayment, unlimitedCardWebPayment, oneYearPayPalWebPayment, oneYearCardWebPayment, CultureInfo, MiroVia.WndNameUnblockMP3TwoPrices,
                ReactivateKeyService);
        }

        /// <summary>
        /// Builds the factory again on each call, so nothing from an earlier install is reused.
        /// </summary>
        public override void Install(string eventSource, object owner = null)
        {
            Func<Action<ViewModels.ViewModelBase>, IPackInstallViewModelsFactory> packInstallViewModelsFactory =
                CreateInstallViewModelsFactory(eventSource);

            InstallInternal(packInstallViewModelsFactory, owner);
        }
    }
}

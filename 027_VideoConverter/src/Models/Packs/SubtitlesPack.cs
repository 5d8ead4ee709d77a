/*
 * Drives the subtitles pack's install and purchase flow on BasePack, which receives only the offer
 * view factory, so every other dependency is held here. Install assembles a wizard and a two-price
 * view models factory that refer to each other, then passes the wizard to the inherited
 * InstallInternal. The factory receives one-year and unlimited PayPal and card payments, price and
 * currency providers, and key activation, reactivation and analytics services. Install does not go
 * through the callback-based CreateInstallViewModelsFactory path.
 */
using System;
using System.Globalization;
using Common.Features;
using Common.Models;
using Common.Monetization;
using VideoConverter.ViewModels;
using Common.Services;
using Common.Tools;
using Common.Tools.LicenseValidation;
using Common.Tools.Web;
using Analytics;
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
    public class SubtitlesPack : BasePack
    {
        /// <summary>
        /// Handed to PaymentActivationViewModelSubtitlesPack as its minimal donation, which is 4
        /// here against 1 in UnblockMP3Pack.
        /// </summary>
        private const int MinimalDonateInDollars = 4;

        private readonly IPaymentFactory _oneYearPaymentFactory;
        private readonly IPaymentFactory _unlimitedPaymentFactory;
        private readonly IPaymentCheckerFactory _paymentCheckerFactory;
        private readonly PackTwoPricesProvider _packPricesProvider;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly ILicenseKeySetter _licenseKeySetter;
        private readonly IAnalyticsCollectorProvider _collectorProvider;
        private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly CultureInfo _cultureInfo;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly IReactivateKeyService _reactivateKeyService;
        private readonly IUrlOpener _urlOpener;
        private readonly ILegacyPackWizardFactory _legacyPackWizardFactory;

        public override Uri PackSiteUri
        {
            // A new Uri is parsed on every read, so an invalid site URL throws UriFormatException
            // each time the property is read.
            get { return new Uri(MiroVia.SubtitlesPackSiteUrl); }
        }

        public override void Install(string eventSource, object owner = null)
        {
            // Payments are requested from the factories on every Install call.
            var unlimitedPayPal = _unlimitedPaymentFactory.GetPayPalPayment();
            var unlimitedCard = _unlimitedPaymentFactory.GetCardWebPayment();

            var oneYearPayPal = _oneYearPaymentFactory.GetPayPalPayment();
            var oneYearCard = _oneYearPaymentFactory.GetCardWebPayment();
            // One shower per install, used by the payment activation view model built below.
            var commonNotifyDialogShowerMonetizationTwoPrices = new CommonNotifyDialogShower(new NotifySubtitlesPackDialogShower(), new NotifySuperSalePackDialogShower(), ValidatorsFactory.CreateSuperSalePackKeyValidator());

            // The wizard has to exist first, because the view models factory takes it as its last
            // argument.
            var wizard = _legacyPackWizardFactory.Create(new InstallPackMainViewModel());
            // Two collector instances are requested, one for the activation view model and one for
            // the factory, and eventSource goes to the factory.
            var viewModelsFactory = new TwoPricesSubtitlesPackViewModelsFactory(new PaymentActivationViewModelSubtitlesPack(DefaultPackPrices.SubtitlesPack,
                _urlOpener, MinimalDonateInDollars, _collectorProvider.GetInstance(), commonNotifyDialogShowerMonetizationTwoPrices,
                _paymentCheckerFactory.CreateInstance(), _keyActivationStatisticsSender, _licenseKeySetter, _environmentProvider),
                _collectorProvider.GetInstance(), eventSource, new DefaultProcessStarter(), _bannedKeysAnalyticsCollector, _packPricesProvider, _offerCurrencyProvider,
                unlimitedPayPal, unlimitedCard, oneYearPayPal, oneYearCard, _cultureInfo, MiroVia.WndNameInstallSubtitlesPackTwoPrices,
                _reactivateKeyService, wizard);

            // Completes the two-way link: the factory already holds the wizard, and now the wizard
            // holds the factory, before InstallInternal receives it.
            wizard.SetViewModelsFactory(viewModelsFactory);
            InstallInternal(wizard, owner);
        }

        protected override Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(string eventSource)
        {
            // Yields null for any callback, and Install above builds its factory itself without
            // calling this.
            return x => null;
        }

        public SubtitlesPack(IPaymentFactory oneYearPaymentFactory,
            IPaymentFactory unlimitedPaymentFactory,
            IPaymentCheckerFactory paymentCheckerFactory, PackTwoPricesProvider packPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider, ILicenseKeySetter licenseKeySetter,
            IAnalyticsCollectorProvider collectorProvider, AnalyticsCollectorBase bannedKeysAnalyticsCollector,
            IEnvironmentProvider environmentProvider,
            CultureInfo cultureInfo, IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IPackOfferViewFactory packOfferViewFactory,
            ILegacyPackWizardFactory legacyPackWizardFactory, IReactivateKeyService reactivateKeyService, IUrlOpener urlOpener)
            : base(packOfferViewFactory)
        {
            // Each dependency is stored as given, and only packOfferViewFactory reaches the base.
            _oneYearPaymentFactory = oneYearPaymentFactory;
            _unlimitedPaymentFactory = unlimitedPaymentFactory;
            _paymentCheckerFactory = paymentCheckerFactory;
            _packPricesProvider = packPricesProvider;
            _offerCurrencyProvider = offerCurrencyProvider;
            _licenseKeySetter = licenseKeySetter;
            _collectorProvider = collectorProvider;
            _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
            _environmentProvider = environmentProvider;
            _cultureInfo = cultureInfo;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _legacyPackWizardFactory = legacyPackWizardFactory;
            _reactivateKeyService = reactivateKeyService;
            _urlOpener = urlOpener;
        }
    }
}

/*
 * Super speed pack offer with one-year and unlimited prices, each payable by PayPal or card,
 * installed through the base class's wizard-based path. Install builds everything eagerly: the
 * combined notify dialog shower, four payment objects, and a legacy wizard around a fresh
 * InstallPackMainViewModel. It also builds a TwoPricesSuperSpeedPackViewModelsFactory that itself
 * receives the wizard. Because the wizard and the factory refer to each other, the wizard is
 * created first, then the factory, and the factory is set on the wizard before InstallInternal
 * starts it. Unlike the other packs, the URL opener is injected rather than created per view
 * model.
 */
using System;
using System.Globalization;
using Common.Models;
using Common.Models.Packs;
using Common.Monetization;
using Common.Services;
using VideoConverter.ViewModels;
using Monetization.Payments;
using VideoConverter.Monetization;
using VideoConverter.Services;
using VideoConverter.Tools;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.ViewModels.Packs.Install.Wizard;
using Common.Tools;
using VideoConverter.ViewModels.SuperSaleActivationViewModels;
using VideoConverter.Views;

namespace VideoConverter.Models.Packs
{
    public class SuperSpeedPack : BasePack 
    {
        private readonly IPaymentCheckerFactory _paymentCheckerFactory;
        private readonly IPaymentFactory _superSpeedPackOneYearPaymentFactory;
        private readonly IPaymentFactory _superSpeedPackUnlimitedPaymentFactory;
        /// <summary>
        /// Typed as the IPackTwoPricesProvider interface, whereas the gold packs take the concrete
        /// PackTwoPricesProvider.
        /// </summary>
        private readonly IPackTwoPricesProvider _packPricesProvider;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly GAnalytics.Common.IAnalyticsCollectorProvider _analyticsCollectorProvider;
        private readonly GAnalytics.AnalyticsCollectorBase _bannedKeysAnalyticsCollector;
        private readonly ILicenseKeySetter _licenseKeySetter;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly CultureInfo _cultureInfo;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        /// <summary>
        /// Creates the wizard that drives this pack's install; no other pack here uses one.
        /// </summary>
        private readonly ILegacyPackWizardFactory _legacyPackWizardFactory;
        private readonly global::Monetization.Services.ReactivateKey.IReactivateKeyService _reactivateKeyService;
        private readonly Common.Tools.Web.IUrlOpener _urlOpener;
        /// <summary>
        /// Donation floor in dollars handed to the activation view model.
        /// </summary>
        protected const int MinimalDonateInDollars = 2;

        public SuperSpeedPack(IPaymentFactory superSpeedPackOneYearPaymentFactory,
            IPaymentFactory superSpeedPackUnlimitedPaymentFactory,
            IPaymentCheckerFactory paymentCheckerFactory,
            IPackTwoPricesProvider packPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider,
            ILicenseKeySetter licenseKeySetter,
            GAnalytics.Common.IAnalyticsCollectorProvider analyticsCollectorProvider,
            GAnalytics.AnalyticsCollectorBase bannedKeysAnalyticsCollector,
            IEnvironmentProvider environmentProvider,
            CultureInfo cultureInfo,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IPackOfferViewFactory packOfferViewFactory,
            ILegacyPackWizardFactory legacyPackWizardFactory,
            global::Monetization.Services.ReactivateKey.IReactivateKeyService reactivateKeyService,
            Common.Tools.Web.IUrlOpener urlOpener)
            :base(packOfferViewFactory)
        {
            _paymentCheckerFactory = paymentCheckerFactory;
            _superSpeedPackOneYearPaymentFactory = superSpeedPackOneYearPaymentFactory;
            _superSpeedPackUnlimitedPaymentFactory = superSpeedPackUnlimitedPaymentFactory;
            _packPricesProvider = packPricesProvider;
            _offerCurrencyProvider = offerCurrencyProvider;
            _analyticsCollectorProvider = analyticsCollectorProvider;
            _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
            _licenseKeySetter = licenseKeySetter;
            _environmentProvider = environmentProvider;
            _cultureInfo = cultureInfo;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _legacyPackWizardFactory = legacyPackWizardFactory;
            _reactivateKeyService = reactivateKeyService;
            _urlOpener = urlOpener;
        }

        /// <summary>
        /// Unlike the gold and super sale packs, this address is a literal instead of a shared
        /// constant.
        /// </summary>
        public override Uri PackSiteUri
        {
            get { return new Uri("http://www.vendor.example"); }
        }

        public override void Install(string eventSource, object owner = null)
        {
            // The super speed dialog shower is paired with the super sale shower and the super
            // sale key validator, in the same arrangement the gold packs use.
            var notifyDialogShower = new CommonNotifyDialogShower(
                new NotifySuperSpeedPackDialogShower(),
                new NotifySuperSalePackDialogShower(),
                Common.Tools.LicenseValidation.ValidatorsFactory.CreateSuperSalePackKeyValidator());

            // The four payment objects are created on each Install call; the one-year pair and the
            // unlimited pair come from separate factories.
            var superSpeedPackUnlimitedPaymentPayPal = _superSpeedPackUnlimitedPaymentFactory.GetPayPalPayment();
            var superSpeedPackUnlimitedPaymentCard = _superSpeedPackUnlimitedPaymentFactory.GetCardWebPayment();
            var superSpeedPackOnyYearPaymentPayPal = _superSpeedPackOneYearPaymentFactory.GetPayPalPayment();
            var superSpeedPackOneYearPaymentCard = _superSpeedPackOneYearPaymentFactory.GetCardWebPayment();

            // The wizard gets a main view model built without a factory function; its factory is
            // supplied later through SetViewModelsFactory.
            var legacyPakWwizard = _legacyPackWizardFactory.Create(new InstallPackMainViewModel());

            // The wizard is passed as the last argument so the factory can work with it; the
            // activation view model gets one payment checker instance and the injected URL opener.
            var viewModelFactory = new TwoPricesSuperSpeedPackViewModelsFactory(
                new PaymentActivationViewModelSuperSpeedPack(DefaultPackPrices.SuperSpeedPack,
                    _urlOpener, MinimalDonateInDollars, notifyDialogShower, 
                    _paymentCheckerFactory.CreateInstance(), _keyActivationStatisticsSender, _licenseKeySetter, _environmentProvider),
                _analyticsCollectorProvider.GetInstance(),
                _bannedKeysAnalyticsCollector,
                new Common.Tools.DefaultProcessStarter(),
                _packPricesProvider,
                _offerCurrencyProvider,
                superSpeedPackUnlimitedPaymentPayPal,
                superSpeedPackUnlimitedPaymentCard,
                superSpeedPackOnyYearPaymentPayPal,
                superSpeedPackOneYearPaymentCard,
                MiroVia.WndNameInstallSuperSpeedPack,
                _cultureInfo,
                _reactivateKeyService,
                legacyPakWwizard);

            // Runs after the factory exists and before InstallInternal, so the wizard already has
            // its factory when InstallInternal calls Start.
            legacyPakWwizard.SetViewModelsFactory(viewModelFactory);

            // Takes the base class's wizard path, where the wizard's ActivationCompleted event
            // closes the offer view.
            InstallInternal(legacyPakWwizard, owner);
        }

        protected override Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(string eventSource)
        {
            // Old fashion not used code
            return x => null;
        }
    }
}

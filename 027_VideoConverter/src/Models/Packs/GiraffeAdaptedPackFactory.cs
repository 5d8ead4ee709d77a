/*
 * Wraps an existing pack so that installing it can also start a discounted-offer flow, and
 * assembles the objects that flow needs. GiraffeAdaptedPackFactory creates one adapter per
 * CreatePack call, each with a freshly obtained wrapped pack and payment-activation view model.
 * The adapter's Install first installs the wrapped pack. When the display condition applies, it
 * then builds a view-model factory and runs the base install with it.
 * GiraffeAdapterEnterKeyViewModelFactory picks the key-entry view model from the wrapped pack's
 * type. Two factories produce the gold and super speed payment view models priced from the
 * discount price, and SuperSalePacksSetModel picks a bundle and list price from three license
 * states.
 */
using System;
using System.Globalization;
using System.Windows;
using Common.Features;
using Common.Models;
using Common.Models.Packs;
using Common.Monetization;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
using Common.Tools.Web;
using GAnalytics;
using GAnalytics.Common;
using Monetization.Payments;
using Monetization.Services.ReactivateKey;
using VideoConverter.Models.Analytics;
using VideoConverter.Monetization;
using VideoConverter.Services;
using VideoConverter.Tools;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install;

namespace VideoConverter.Models.Packs
{
    /// <summary>
    /// Delegates the site link and the plain install to the wrapped pack, and adds the discounted
    /// offer flow on top of them.
    /// </summary>
    public class GiraffeDiscountPackAdapter : BasePack
    {
        private readonly IBusinessFeature _giraffeDisplayCondition;
        private readonly BasePack _packToWrap;
        private readonly IWebPayment _payPalWebPayment;
        private readonly IWebPayment _cardWebPayment;
        private readonly PaymentActivationViewModel _paymentActivationViewModel;
        private readonly IGiraffePackResourcesProvider _giraffePackResourcesProvider;
        private readonly string _keyEnterViewTitle;
        private readonly IProcessStarter _processStarter;
        private readonly PackTwoPricesProvider _packTwoPricesProvider;
        private readonly AnalyticsCollectorBase _packBanStatisticsCollector;
        private readonly IPackAnalyticsSender _packAnalyticsSender;
        private readonly CultureInfo _cultureInfo;
        private readonly IReactivateKeyService _reactivateKeyService;
        private readonly IOfferCurrencyProvider _currencyProvider;

        /// <summary>
        /// The site link always comes from the wrapped pack, so the adapter shows the same page as
        /// the pack it wraps.
        /// </summary>
        public override Uri PackSiteUri => _packToWrap.PackSiteUri;

        public GiraffeDiscountPackAdapter(IBusinessFeature giraffeDisplayCondition,
            BasePack packToWrap, PaymentActivationViewModel paymentActivationViewModel,
            IProcessStarter processStarter, PackTwoPricesProvider packTwoPricesProvider,
            IGiraffePackResourcesProvider giraffePackResourcesProvider, IWebPayment payPalWebPayment, 
            IWebPayment cardWebPayment, AnalyticsCollectorBase packBanStatisticsCollector, 
            IPackAnalyticsSender packAnalyticsSender, CultureInfo cultureInfo, 
            string keyEnterViewTitle, IReactivateKeyService reactivateKeyService, IPackOfferViewFactory packOfferViewFactory, 
            IOfferCurrencyProvider currencyProvider) : base(packOfferViewFactory)
        {
            _giraffeDisplayCondition = giraffeDisplayCondition;
            _packToWrap = packToWrap;
            _payPalWebPayment = payPalWebPayment;
            _cardWebPayment = cardWebPayment;
            _paymentActivationViewModel = paymentActivationViewModel;
            _giraffePackResourcesProvider = giraffePackResourcesProvider;
            _keyEnterViewTitle = keyEnterViewTitle;
            _processStarter = processStarter;
            _packTwoPricesProvider = packTwoPricesProvider;
            _packBanStatisticsCollector = packBanStatisticsCollector;
            _packAnalyticsSender = packAnalyticsSender;
            _cultureInfo = cultureInfo;
            _reactivateKeyService = reactivateKeyService;
            // Of all the dependencies, only the currency provider is null-checked at construction;
            // the rest are stored exactly as given.
            _currencyProvider = currencyProvider ?? throw new ArgumentNullException(nameof(currencyProvider));
        }

        /// <summary>
        /// Returns a deferred factory. Whoever calls it supplies setNextViewModel, the callback
        /// that replaces the current view model. Each call builds a new
        /// GiraffeDiscountPackViewModelsFactory whose key-entry step is created by
        /// GiraffeAdapterEnterKeyViewModelFactory for the wrapped pack, with the same callback.
        /// </summary>
        protected override Func<Action<Common.ViewModels.ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(string eventSource)
        {
            return (setNextViewModel) =>
            {
                var packInstallViewModelsFactory = new GiraffeDiscountPackViewModelsFactory(_paymentActivationViewModel,
                    setNextViewModel, new GiraffeAdapterEnterKeyViewModelFactory(_packToWrap, setNextViewModel, _processStarter, 
                    _packBanStatisticsCollector, _cultureInfo, _keyEnterViewTitle, _reactivateKeyService), _packTwoPricesProvider, 
                    _giraffePackResourcesProvider, _payPalWebPayment, _cardWebPayment, _packAnalyticsSender, _currencyProvider);
                return packInstallViewModelsFactory;
            };
        }

        public override void Install(string eventSource, object owner = null)
        {
            // The wrapped pack is installed first and unconditionally, with the event source but
            // without the owner.
            _packToWrap.Install(eventSource);

            // The discounted flow runs only when the display condition applies at this moment;
            // otherwise the wrapped install is all that happens.
            if (_giraffeDisplayCondition.IsApplicable())
            {
                InstallInternal(CreateInstallViewModelsFactory(eventSource), owner);
            }
        }
    }

    /// <summary>
    /// Creates the key-entry view model for the discounted flow. Both variants receive the same
    /// dependencies and show the configured title.
    /// </summary>
    public class GiraffeAdapterEnterKeyViewModelFactory : IGiraffeAdapterEnterKeyViewModelFactory
    {
        private readonly BasePack _packToWrap;
        private readonly Action<Common.ViewModels.ViewModelBase> _changeViewModel;
        private readonly IProcessStarter _processStarter;
        private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;
        private readonly CultureInfo _cultureInfo;
        private readonly string _keyEnterViewTitle;
        private readonly IReactivateKeyService _reactivateKeyService;

        public GiraffeAdapterEnterKeyViewModelFactory(BasePack packToWrap, Action<Common.ViewModels.ViewModelBase> changeViewModel, 
            IProcessStarter processStarter, AnalyticsCollectorBase bannedKeysAnalyticsCollector, 
            CultureInfo cultureInfo, string keyEnterViewTitle, IReactivateKeyService reactivateKeyService)
        {
            _packToWrap = packToWrap;
            _changeViewModel = changeViewModel;
            _processStarter = processStarter;
            _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
            _cultureInfo = cultureInfo;
            _keyEnterViewTitle = keyEnterViewTitle;
            _reactivateKeyService = reactivateKeyService;
        }

        public Common.ViewModels.ViewModelBase CreateEnterKeyViewModel(IPackInstallViewModelsFactory packInstallViewModelsFactory)
        {
            Common.ViewModels.ViewModelBase viewModellBase;

            // The is check also matches types derived from GoldPack, so every such pack gets the
            // gold key-entry view model.
            if (_packToWrap is GoldPack)
            {
                viewModellBase = new GoldPackInstallPackEnterKeyViewModel(packInstallViewModelsFactory, _changeViewModel, 
                    _processStarter, _bannedKeysAnalyticsCollector, _cultureInfo, _reactivateKeyService)
                {
                    PackTitle = _keyEnterViewTitle,
                };
            }
            else
            {
                viewModellBase = new InstallPackEnterKeyViewModel(packInstallViewModelsFactory, _changeViewModel, 
                    _processStarter, _bannedKeysAnalyticsCollector, _cultureInfo, _reactivateKeyService)
                {
                    PackTitle = _keyEnterViewTitle,
                };
            }

            return viewModellBase;
        }
    }

    /// <summary>
    /// Assembles discount adapters from shared dependencies and fetches the per-pack parts on each
    /// call.
    /// </summary>
    public class GiraffeAdaptedPackFactory : IPackFactory
    {
        private readonly IBusinessFeature _giraffeDisplayCondition;
        private readonly Func<BasePack> _getWrappingPackInstance;
        private readonly IPaymentFactory _paymentFactory;

        private readonly PackTwoPricesProvider _packTwoPricesProvider;
        private readonly IPaymentActicationViewModelFactory _paymentActicationViewModelFactory;
        private readonly IGiraffePackResourcesProvider _giraffePackResourcesProvider;
        private readonly IPackAnalyticsSender _packAnalyticsSender;
        private readonly CultureInfo _cultureInfo;
        private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;
        private readonly string _keyActivationWindowTitle;
        private readonly IReactivateKeyService _reactivateKeyService;
        private readonly IPackOfferViewFactory _packOfferViewFactory;
        private readonly IOfferCurrencyProvider _currencyProvider;

        public GiraffeAdaptedPackFactory(IBusinessFeature giraffeDisplayCondition, Func<BasePack> getWrappingPackInstance, 
            IPaymentActicationViewModelFactory paymentActicationViewModelFactory, IPaymentFactory paymentFactory,
            PackTwoPricesProvider packTwoPricesProvider, IGiraffePackResourcesProvider giraffePackResourcesProvider, 
            IPackAnalyticsSender packAnalyticsSender, CultureInfo cultureInfo, AnalyticsCollectorBase bannedKeysAnalyticsCollector, 
            string keyActivationWindowTitle, IReactivateKeyService reactivateKeyService, IPackOfferViewFactory packOfferViewFactory, IOfferCurrencyProvider currencyProvider)
        {
            _giraffeDisplayCondition = giraffeDisplayCondition;
            // The delegate is called on every CreatePack, so each adapter wraps whatever instance
            // the delegate returns at that moment.
            _getWrappingPackInstance = getWrappingPackInstance;
            _paymentFactory = paymentFactory;
            _packTwoPricesProvider = packTwoPricesProvider;

            _paymentActicationViewModelFactory = paymentActicationViewModelFactory;
            _giraffePackResourcesProvider = giraffePackResourcesProvider;
            _packAnalyticsSender = packAnalyticsSender;
            _cultureInfo = cultureInfo;
            _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
            _keyActivationWindowTitle = keyActivationWindowTitle;
            _reactivateKeyService = reactivateKeyService;
            _packOfferViewFactory = packOfferViewFactory;
            _currencyProvider = currencyProvider ?? throw new ArgumentNullException(nameof(currencyProvider));
        }

        public IPack CreatePack()
        {
            BasePack wrappingPack = _getWrappingPackInstance();
            // The payment-activation view model is created once per pack and shared by that
            // adapter across all of its installs.
            PaymentActivationViewModel paymentActivationViewModel = _paymentActicationViewModelFactory.CreateViewModel();

            // The PayPal and card payments are requested from the payment factory per pack, and
            // each pack gets its own DefaultProcessStarter.
            IPack pack = new GiraffeDiscountPackAdapter(_giraffeDisplayCondition, wrappingPack, paymentActivationViewModel,
                new DefaultProcessStarter(), _packTwoPricesProvider, _giraffePackResourcesProvider, _paymentFactory.GetPayPalPayment(), 
                _paymentFactory.GetCardWebPayment(), _bannedKeysAnalyticsCollector, _packAnalyticsSender, _cultureInfo, 
                _keyActivationWindowTitle, _reactivateKeyService, _packOfferViewFactory, _currencyProvider);
            
            return pack;
        }
    }

    /// <summary>
    /// Builds the gold variant of the payment-activation view model. It takes its price from the
    /// discount price and its payment checker from the gold checker factory.
    /// </summary>
    public class GoldPackPaymentActicationViewModelFactory : IPaymentActicationViewModelFactory
    {
        private readonly int _minimalDonateInDollars;
        private readonly PackTwoPricesProvider _packTwoPricesProvider;
        private readonly PaymentCheckerFactory _goldPackPaymentChekerFactory;
        private readonly ILicenseKeySetter _licenseKeySetter;
        private readonly CommonNotifyDialogShower _notifyDialogShower;
        private readonly IAnalyticsCollectorProvider _analyticsCollectorProvider;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;

        public GoldPackPaymentActicationViewModelFactory(int minimalDonateInDollars,
            PackTwoPricesProvider packTwoPricesProvider, PaymentCheckerFactory goldPackPaymentChekerFactory, 
            ILicenseKeySetter licenseKeySetter, CommonNotifyDialogShower notifyDialogShower, 
            IAnalyticsCollectorProvider analyticsCollectorProvider, IEnvironmentProvider environmentProvider,
            IKeyActivationStatisticsSender keyActivationStatisticsSender)
        {
            _minimalDonateInDollars = minimalDonateInDollars;
            _packTwoPricesProvider = packTwoPricesProvider;
            _goldPackPaymentChekerFactory = goldPackPaymentChekerFactory;
            _licenseKeySetter = licenseKeySetter;
            _notifyDialogShower = notifyDialogShower;
            _analyticsCollectorProvider = analyticsCollectorProvider;
            _environmentProvider = environmentProvider;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
        }

        public PaymentActivationViewModel CreateViewModel()
        {
            // The discount price and the analytics collector instance are read when the view model
            // is created, and a new payment checker and UrlOpener are made for each view model.
            var packPayPallPaymentActivationViewModel = new PaymentActivationViewModelGoldPack(
                _packTwoPricesProvider.GetDiscountPrice(), new UrlOpener(), _minimalDonateInDollars, _analyticsCollectorProvider.GetInstance(), 
                _notifyDialogShower, _goldPackPaymentChekerFactory.CreateInstance(), _keyActivationStatisticsSender, _licenseKeySetter, _environmentProvider);
        
            return packPayPallPaymentActivationViewModel;
        }
    }

    /// <summary>
    /// Builds the super speed variant of the payment-activation view model, priced from the
    /// discount price and given its own checker instance.
    /// </summary>
    public class SuperSpeedPackPaymentActivationViewModelGiraffeWrappedFactory : IPaymentActicationViewModelFactory
    {
        private readonly int _minimalDonateInDollars;
        private readonly PackTwoPricesProvider _packPricesProvider;
        private readonly PaymentCheckerFactory _subtitlesPackPaymentChekerFactory;
        private readonly ILicenseKeySetter _licenseKeySetter;
        private readonly ICommonNotifyDialogShower _commonNotifyDialogShower;
        private readonly IAnalyticsCollectorProvider _analyticsCollectorProvider;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        
        public SuperSpeedPackPaymentActivationViewModelGiraffeWrappedFactory(int minimalDonateInDollars, PackTwoPricesProvider packPricesProvider,
            PaymentCheckerFactory subtitlesPackPaymentChekerFactory, ILicenseKeySetter licenseKeySetter,
            ICommonNotifyDialogShower commonNotifyDialogShower, IAnalyticsCollectorProvider analyticsCollectorProvider, 
            IEnvironmentProvider environmentProvider, IKeyActivationStatisticsSender keyActivationStatisticsSender)
        {
            _minimalDonateInDollars = minimalDonateInDollars;
            _packPricesProvider = packPricesProvider;
            _subtitlesPackPaymentChekerFactory = subtitlesPackPaymentChekerFactory;
            _licenseKeySetter = licenseKeySetter;
            _commonNotifyDialogShower = commonNotifyDialogShower;
            _analyticsCollectorProvider = analyticsCollectorProvider;
            _environmentProvider = environmentProvider;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
        }

        public PaymentActivationViewModel CreateViewModel()
        {
            // As in the gold factory, the price is captured at creation, so later price changes do
            // not reach a view model that already exists.
            var packPayPallPaymentActivationViewModel = new PaymentActivationViewModelSuperSpeedPack(
                _packPricesProvider.GetDiscountPrice(), new UrlOpener(), _minimalDonateInDollars,
                _commonNotifyDialogShower, _subtitlesPackPaymentChekerFactory.CreateInstance(),
                _keyActivationStatisticsSender, _licenseKeySetter, _environmentProvider);

            return packPayPallPaymentActivationViewModel;
        }
    }

    /// <summary>
    /// Derives which bundle to offer, and its list price, from the validity of three licenses.
    /// </summary>
    public class SuperSalePacksSetModel
    {
        private readonly ILicenseManager _goldPackLicenseManager;
        private readonly ILicenseManager _subtitlesPackLicenseManager;
        private readonly ILicenseManager _removeBrandingLicenseManager;

        public SuperSalePacksSetModel(ILicenseManager goldPackLicenseManager, 
            ILicenseManager subtitlesPackLicenseManager, ILicenseManager removeBrandingLicenseManager)
        {
            _goldPackLicenseManager = goldPackLicenseManager;
            _subtitlesPackLicenseManager = subtitlesPackLicenseManager;
            _removeBrandingLicenseManager = removeBrandingLicenseManager;
        }

        /// <summary>
        /// Worked values: the PremiumSubtitles set gives 38, and any other set gives 57. Each read
        /// re-evaluates SuperSalePacksSet and so queries the licenses again.
        /// </summary>
        public int Price => SuperSalePacksSet != SuperSalePacksSet.PremiumSubtitles ? 57 : 38;

        /// <summary>
        /// The discount price is one fixed shared value and does not depend on the chosen set.
        /// </summary>
        public double DiscountPrice => VideoConverter.Tools.DefaultPackPrices.SuperSale;

        /// <summary>
        /// The checks run in order and the first match wins. Each check calls EnsureLicenseIsValid
        /// again, so one read can query the same manager several times.
        /// </summary>
        public SuperSalePacksSet SuperSalePacksSet
        {
            get
            {
                // Gold invalid, subtitles invalid, branding valid: this gives
                // GoldSubtitlesPremium.
                if (!_goldPackLicenseManager.EnsureLicenseIsValid() && !_subtitlesPackLicenseManager.EnsureLicenseIsValid()
                    && _removeBrandingLicenseManager.EnsureLicenseIsValid())
                {
                    return SuperSalePacksSet.GoldSubtitlesPremium;
                }

                // Gold invalid and subtitles valid gives GoldBrandingPremium, whatever the
                // branding license says.
                if (!_goldPackLicenseManager.EnsureLicenseIsValid() && _subtitlesPackLicenseManager.EnsureLicenseIsValid())
                {
                    return SuperSalePacksSet.GoldBrandingPremium;
                }

                // Gold valid and subtitles invalid gives PremiumSubtitles, whatever the branding
                // license says; this is the only path to the 38 price.
                if (_goldPackLicenseManager.EnsureLicenseIsValid() && !_subtitlesPackLicenseManager.EnsureLicenseIsValid())
                {
                    return SuperSalePacksSet.PremiumSubtitles;
                }

                // Gold and subtitles both valid with branding invalid gives GoldBrandingPremium.
                if (_goldPackLicenseManager.EnsureLicenseIsValid() && _subtitlesPackLicenseManager.EnsureLicenseIsValid()
                    && !_removeBrandingLicenseManager.EnsureLicenseIsValid())
                {
                    return SuperSalePacksSet.GoldBrandingPremium;

                }

                // All three licenses valid gives GoldSubtitlesPremium.
                if (_goldPackLicenseManager.EnsureLicenseIsValid() && _subtitlesPackLicenseManager.EnsureLicenseIsValid()
                    && _removeBrandingLicenseManager.EnsureLicenseIsValid())
                {
                    return SuperSalePacksSet.GoldSubtitlesPremium;
                }

                // The only state left unmatched is all three invalid, and it also gives
                // GoldSubtitlesPremium.
                return SuperSalePacksSet.GoldSubtitlesPremium;
            }
        }
    }
}

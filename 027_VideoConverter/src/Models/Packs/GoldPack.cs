/*
 * Gold pack offer with two price options, one-year and unlimited, each payable by PayPal or card.
 * The constructor only stores its services. Install asks CreateInstallViewModelsFactory for a
 * builder function and hands it to the base class's function-based install path, which supplies
 * the callback for moving between view models. The payment objects and the notify dialog shower
 * are created once per Install and shared by every factory the builder produces. Each builder
 * call, by contrast, creates a new activation view model, payment checker and analytics collector
 * instances. KingLevelPack derives from this class and reuses its protected services.
 */
using System.Globalization;
using Common.Models;
using Common.Models.Packs;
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
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.Views;
using ValidatorsFactory = Common.Tools.LicenseValidation.ValidatorsFactory;

namespace VideoConverter.Models.Packs
{
    public class GoldPack : BasePack                                                            
    {
        private readonly global::Analytics.IAnalytics _analytics;
        private readonly IAnalyticsCollectorProvider _analyticsCollectorProvider;
        private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;
        private readonly ILicenseKeySetter _licenseKeySetter;
        /// <summary>
        /// Protected so that derived packs, such as KingLevelPack, can build their own activation
        /// view models from the same services.
        /// </summary>
        protected readonly IReactivateKeyService ReactivateKeyService;
        protected readonly IEnvironmentProvider EnvironmentProvider;
        protected readonly IKeyActivationStatisticsSender KeyActivationStatisticsSender;
        /// <summary>
        /// Passed to the activation view model as the donation floor, in dollars.
        /// </summary>
        protected const int MinimalDonateInDollars = 2;
        protected CultureInfo CultureInfo { get; }

        public GoldPack(
            IPaymentFactory paymentFactory,
            IPaymentFactory oneYearPaymentFactory, 
            IPaymentFactory unlimitedPaymentFactory, 
            IPaymentCheckerFactory paymentCheckerFactory,
            PackTwoPricesProvider packTwoPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider,
            global::Analytics.IAnalytics analytics, 
            IAnalyticsCollectorProvider analyticsCollectorProvider,
            AnalyticsCollectorBase bannedKeysAnalyticsCollector,
            ILicenseKeySetter licenseKeySetter,
            IEnvironmentProvider environmentProvider,
            CultureInfo cultureInfo,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IPackOfferViewFactory packOfferViewFactory,
            IReactivateKeyService reactivateKeyService) : base(packOfferViewFactory)
        {
            _analytics = analytics;
            _analyticsCollectorProvider = analyticsCollectorProvider;
            _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
            _licenseKeySetter = licenseKeySetter;
            EnvironmentProvider = environmentProvider;
            CultureInfo = cultureInfo;
            KeyActivationStatisticsSender = keyActivationStatisticsSender;
            PackPricesProvider = packTwoPricesProvider;
            // Only this dependency is checked for null here; the rest are stored as given.
            OfferCurrencyProvider = offerCurrencyProvider ?? throw new System.ArgumentNullException("offerCurrencyProvider");
            OneYearPaymentFactory = oneYearPaymentFactory;
            UnlimitedPaymentFactory = unlimitedPaymentFactory;
            PaymentFactory = paymentFactory;
            PaymentCheckerFactory = paymentCheckerFactory;
            ReactivateKeyService = reactivateKeyService;
        }

        /// <summary>
        /// Builds a new Uri on each read from the shared site address constant.
        /// </summary>
        public override System.Uri PackSiteUri
        {
            get { return new System.Uri(MiroVia.GoldPackSiteUrl); }
        }

        protected IOfferCurrencyProvider OfferCurrencyProvider { get; }

        protected PackTwoPricesProvider PackPricesProvider { get; }

        protected IPaymentFactory PaymentFactory { get; }

        /// <summary>
        /// In this class only CreateInstallViewModelsFactory reads the one-year and unlimited
        /// factories; KingLevelPack passes null for both and overrides that method.
        /// </summary>
        protected IPaymentFactory OneYearPaymentFactory { get; }

        protected IPaymentFactory UnlimitedPaymentFactory { get; }

        protected IPaymentCheckerFactory PaymentCheckerFactory { get; }

        public override void Install(string eventSource, object owner = null)
        {
            var viewModelsFactory = CreateInstallViewModelsFactory(eventSource);

            InstallInternal(viewModelsFactory, owner);
        }

        /// <summary>
        /// The notify dialog shower combines the gold pack and super sale dialog showers with the
        /// super sale key validator, and it is shared by every activation view model this method's
        /// function creates.
        /// </summary>
        protected override System.Func<System.Action<ViewModels.ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(string eventSource)
        {
            var notifyDialogShower = new CommonNotifyDialogShower(
                new NotifyGoldPackDialogShower(),
                new NotifySuperSalePackDialogShower(),
                ValidatorsFactory.CreateSuperSalePackKeyValidator());

            // Fetched once here, outside the returned function, so every factory it builds reuses
            // the same four payment objects.
            var oneYearPayPalWebPayment = OneYearPaymentFactory.GetPayPalPayment();
            var oneYearCardWebPayment = OneYearPaymentFactory.GetCardWebPayment();
            var unlimitedPayPalWebPayment = UnlimitedPaymentFactory.GetPayPalPayment();
            var unlimitedCardWebPayment = UnlimitedPaymentFactory.GetCardWebPayment();

            // Each time the returned function is called, it takes the callback that switches to
            // the next view model and yields a new factory.
            return
                setNextViewModel =>
                {
                    PackTwoPricesProvider packPricesProvider = PackPricesProvider;

                    // The activation view model starts from the default new-user gold pack price
                    // and gets its own collector and payment checker. The factory gets a second
                    // GetInstance result, plus the prices and currency providers used for the
                    // two-price offer.
                    return new TwoPricesGoldPackViewModelsFactory(
                        new PaymentActivationViewModelGoldPack(DefaultPackPrices.GoldPackForNewUser,
                        new UrlOpener(), MinimalDonateInDollars, _analyticsCollectorProvider.GetInstance(),
                        notifyDialogShower, PaymentCheckerFactory.CreateInstance(), KeyActivationStatisticsSender,
                        _licenseKeySetter, EnvironmentProvider),
                        setNextViewModel,
                        _analyticsCollectorProvider.GetInstance(),
                        eventSource,
                        packPricesProvider,
                        OfferCurrencyProvider,
                        new DefaultProcessStarter(),
                        _bannedKeysAnalyticsCollector,
                        unlimitedPayPalWebPayment,
                        unlimitedCardWebPayment,
                        oneYearPayPalWebPayment,
                        oneYearCardWebPayment,
                        MiroVia.WndNameInstallGoldPackTwoPrices,
                        _analytics,
                        CultureInfo,
                        ReactivateKeyService);
                };
        }
    }
}

/*
 * Builds the two screens of the two-price web pack install flow from dependencies captured in the
 * constructor. The starting screen gets _analyticsCollector, the price and currency providers, the
 * unlimited and one-year payments, and the wizard. The key entry screen gets the wizard, process
 * starter, banned-keys collector, culture and key reactivation service. Both screens receive this
 * factory and the same ILegacyPackWizard, and both are titled _commonTitle.
 */
using System.Windows.Controls;
using Common.Tools;
using Common.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install.Wizard;
using GAnalytics;
using GAnalytics.Common;
using Monetization.Payments;
using Monetization.Services.ReactivateKey;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class TwoPricesWebPackViewModelsFactory : IPackInstallViewModelsFactory
    {
        private readonly IWebPayment _oneYearPayPalWebPayment;
        private readonly IWebPayment _oneYearCardWebPayment;
        private readonly IProcessStarter _processStarter;
        /// <summary>
        /// The analytics collector for the starting screen; the key entry screen uses
        /// _bannedKeysAnalyticsCollector instead.
        /// </summary>
        private readonly AnalyticsCollectorBase _analyticsCollector;
        private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;
        private readonly IPackTwoPricesProvider _packPricesProvider;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        /// <summary>
        /// Unlimited payments, placed before the one-year pair when the starting screen is built.
        /// </summary>
        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;
        private readonly string _commonTitle;
        private readonly System.Globalization.CultureInfo _cultureInfo;
        private readonly IReactivateKeyService _reactivateKeyService;
        private readonly ILegacyPackWizard _legacyPackWizard;

        /// <summary>
        /// Both collector parameters are AnalyticsCollectorBase and all four payments are
        /// IWebPayment, so argument order alone keeps each one in its role.
        /// </summary>
        public TwoPricesWebPackViewModelsFactory(ActivationViewModelBase activationViewModel,
            AnalyticsCollectorBase analyticsCollector, AnalyticsCollectorBase bannedKeysAnalyticsCollector,
             IProcessStarter processStarter,
            IPackTwoPricesProvider packPricesProvider, IOfferCurrencyProvider offerCurrencyProvider,
            IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment, IWebPayment oneYearPayPalWebPayment, IWebPayment oneYearCardWebPayment, string commonTitle, System.Globalization.CultureInfo cultureInfo, IReactivateKeyService reactivateKeyService, ILegacyPackWizard legacyPackWizard)
        {
            // Held only in this property, and neither screen is given it.
            ActivationViewModel = activationViewModel;
            _analyticsCollector = analyticsCollector;
            _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
            _packPricesProvider = packPricesProvider;
            _offerCurrencyProvider = offerCurrencyProvider;
            _unlimitedPayPalWebPayment = unlimitedPayPalWebPayment;
            _unlimitedCardWebPayment = unlimitedCardWebPayment;
            _oneYearPayPalWebPayment = oneYearPayPalWebPayment;
            _oneYearCardWebPayment = oneYearCardWebPayment;
            _processStarter = processStarter;
            _commonTitle = commonTitle;
            _cultureInfo = cultureInfo;
            _reactivateKeyService = reactivateKeyService;
            _legacyPackWizard = legacyPackWizard;
        }

        /// <summary>
        /// Builds a new starting screen on each call. The order of the four payment arguments must
        /// match the screen's constructor.
        /// </summary>
        public ViewModelBase CreateStartingViewModel()
        {
            return new InstallTwoPricesWebPackStartingViewModel(this, _analyticsCollector, _packPricesProvider, _offerCurrencyProvider, _unlimitedPayPalWebPayment, _unlimitedCardWebPayment, _oneYearPayPalWebPayment, _oneYearCardWebPayment, _legacyPackWizard) { PackTitle = _commonTitle };
        }

        /// <summary>
        /// The wizard given here is the same instance the starting screen receives.
        /// </summary>
        public ViewModelBase CreateEnterKeyViewModel()
        {
            return new InstallPackEnterKeyViewModel(this, _legacyPackWizard, _processStarter, _bannedKeysAnalyticsCollector, _cultureInfo, _reactivateKeyService) {PackTitle = _commonTitle};
        }

        public ActivationViewModelBase ActivationViewModel { get; private set; }
    }
}

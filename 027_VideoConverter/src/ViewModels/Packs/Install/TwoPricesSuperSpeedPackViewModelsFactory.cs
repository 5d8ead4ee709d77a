/*
 * Builds the two screens of the two-price super speed pack install flow from dependencies stored
 * by the constructor. CreateStartingViewModel passes the sales collector, the price and currency
 * providers, the unlimited and one-year payments, and the wizard. CreateEnterKeyViewModel passes
 * the wizard, process starter, banned-keys collector, culture and key reactivation service. Both
 * screens receive this factory and the shared ILegacyPackWizard, and both are titled _commonTitle.
 * No event source is stored or forwarded.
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
    public class TwoPricesSuperSpeedPackViewModelsFactory : IPackInstallViewModelsFactory
    {
        /// <summary>
        /// One-year payments, passed to the starting screen after the unlimited pair.
        /// </summary>
        private readonly IWebPayment _oneYearPayPalWebPayment;
        private readonly IWebPayment _oneYearCardWebPayment;
        private readonly IAnalyticsCollector _analyticCollector;
        private readonly IProcessStarter _processStarter;
        /// <summary>
        /// Analytics for the sales screen, kept apart from _bannedKeysAnalyticsCollector, which the
        /// key entry screen uses. Both have the same type.
        /// </summary>
        private readonly AnalyticsCollectorBase _salesPipelineAnalyticsCollector;
        private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;
        private readonly IPackTwoPricesProvider _packPricesProvider;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;
        private readonly string _commonTitle;
        private readonly System.Globalization.CultureInfo _cultureInfo;
        private readonly IReactivateKeyService _reactivateKeyService;
        /// <summary>
        /// Shared by both screens this factory creates.
        /// </summary>
        private readonly ILegacyPackWizard _legacyPackWizard;

        /// <summary>
        /// The two AnalyticsCollectorBase parameters share a type, as do the four IWebPayment
        /// parameters, so passing them in the wrong order still compiles. The sales collector comes
        /// before the banned-keys collector.
        /// </summary>
        public TwoPricesSuperSpeedPackViewModelsFactory(ActivationViewModelBase activationViewModel,
            AnalyticsCollectorBase salesPipelineAnalyticsCollector, AnalyticsCollectorBase bannedKeysAnalyticsCollector, IProcessStarter processStarter,
            IPackTwoPricesProvider packPricesProvider, IOfferCurrencyProvider offerCurrencyProvider,
            IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment, IWebPayment oneYearPayPalWebPayment, IWebPayment oneYearCardWebPayment,
            string commonTitle, System.Globalization.CultureInfo cultureInfo, IReactivateKeyService reactivateKeyService, ILegacyPackWizard legacyPackWizard)
        {
            // Exposed through the ActivationViewModel property, and neither screen is given it.
            ActivationViewModel = activationViewModel;
            _salesPipelineAnalyticsCollector = salesPipelineAnalyticsCollector;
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
        /// Each call creates a new screen instance.
        /// </summary>
        public ViewModelBase CreateStartingViewModel()
        {
            return new InstallTwoPricesSuperSpeedPackStartingViewModel(this, _salesPipelineAnalyticsCollector,
                _packPricesProvider, _offerCurrencyProvider, _unlimitedPayPalWebPayment, _unlimitedCardWebPayment,
                _oneYearPayPalWebPayment, _oneYearCardWebPayment, _legacyPackWizard)
            {PackTitle = _commonTitle};
        }

        /// <summary>
        /// Every key entry screen it makes gets the same process starter, culture and reactivation
        /// service.
        /// </summary>
        public ViewModelBase CreateEnterKeyViewModel()
        {
            return new InstallPackEnterKeyViewModel(this, _legacyPackWizard, _processStarter,
                _bannedKeysAnalyticsCollector, _cultureInfo, _reactivateKeyService) {PackTitle = _commonTitle};
        }

        public ActivationViewModelBase ActivationViewModel { get; private set; }
    }
}

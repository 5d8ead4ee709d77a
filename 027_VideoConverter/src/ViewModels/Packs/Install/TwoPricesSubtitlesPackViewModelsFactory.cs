/*
 * Builds the two screens of the two-price subtitles pack install flow from dependencies stored by
 * the constructor. The starting screen is InstallTwoPricesSubtitlesPackStartingViewModel. It gets
 * the unlimited and one-year payments, the price and currency providers, the sales collector, and
 * the event source it reports when the purchase form is shown. The key entry screen gets the
 * process starter, banned-keys collector, culture and key reactivation service. Both screens
 * receive this factory and the same ILegacyPackWizard, both use _commonTitle, and no navigation
 * callback is taken.
 */
using System;
using Common.Tools;
using Common.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install.Wizard;
using GAnalytics;
using Monetization.Payments;
using Monetization.Services.ReactivateKey;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class TwoPricesSubtitlesPackViewModelsFactory : IPackInstallViewModelsFactory
    {
        private readonly string _commonTitle;
        private readonly Action<ViewModelBase> _changeViewModel;
        /// <summary>
        /// Passed to the starting screen, which sends it with the show-purchase-form event.
        /// </summary>
        private readonly string _eventSource;
        private readonly IProcessStarter _processStarter;
        private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;
        private readonly IPackTwoPricesProvider _packPricesProvider;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly AnalyticsCollectorBase _salesPipelineAnalyticsCollector;
        /// <summary>
        /// One-year payments, which the starting screen uses when its second option is unchecked.
        /// </summary>
        private readonly IWebPayment _oneYearPayPalWebPayment;
        private readonly IWebPayment _oneYearCardWebPayment;
        private readonly System.Globalization.CultureInfo _cultureInfo;
        /// <summary>
        /// Unlimited payments, which the starting screen uses while its second option is checked,
        /// the default.
        /// </summary>
        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;
        private readonly IReactivateKeyService _reactivateKeyService;
        /// <summary>
        /// A single wizard instance, shared by both screens created here.
        /// </summary>
        private readonly ILegacyPackWizard _legacyPackWizard;

        /// <summary>
        /// Stores every argument as given, without checks.
        /// </summary>
        public TwoPricesSubtitlesPackViewModelsFactory(ActivationViewModelBase activationViewModel, AnalyticsCollectorBase salesPipelineAnalyticsCollector,
            string eventSource, IProcessStarter processStarter,
            AnalyticsCollectorBase bannedKeysAnalyticsCollector, IPackTwoPricesProvider packPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider,
            IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment, IWebPayment oneYearPayPalWebPayment,
            IWebPayment oneYearCardWebPayment, System.Globalization.CultureInfo cultureInfo, string commonTitle, IReactivateKeyService reactivateKeyService, ILegacyPackWizard legacyPackWizard)
        {
            // activationViewModel is exposed only through this property, and neither screen is
            // given it.
            ActivationViewModel = activationViewModel;
            _oneYearPayPalWebPayment = oneYearPayPalWebPayment;
            _oneYearCardWebPayment = oneYearCardWebPayment;
            _cultureInfo = cultureInfo;
            _commonTitle = commonTitle;
            _salesPipelineAnalyticsCollector = salesPipelineAnalyticsCollector;
            _eventSource = eventSource;
            _processStarter = processStarter;
            _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
            _packPricesProvider = packPricesProvider;
            _offerCurrencyProvider = offerCurrencyProvider;
            _unlimitedPayPalWebPayment = unlimitedPayPalWebPayment;
            _unlimitedCardWebPayment = unlimitedCardWebPayment;
            _reactivateKeyService = reactivateKeyService;
            _legacyPackWizard = legacyPackWizard;
        }
        public ActivationViewModelBase ActivationViewModel { get; private set; }
        /// <summary>
        /// The argument order must match the screen's constructor. The unlimited pair comes before
        /// the one-year pair, and all four are IWebPayment.
        /// </summary>
        public ViewModelBase CreateStartingViewModel()
        {
            return new InstallTwoPricesSubtitlesPackStartingViewModel(this, _salesPipelineAnalyticsCollector, _eventSource,
                _packPricesProvider, _offerCurrencyProvider, _unlimitedPayPalWebPayment, _unlimitedCardWebPayment, _oneYearPayPalWebPayment, _oneYearCardWebPayment, _legacyPackWizard)
            { PackTitle = _commonTitle };
        }
        /// <summary>
        /// Like the starting screen, this one takes the wizard rather than a navigation callback.
        /// </summary>
        public ViewModelBase CreateEnterKeyViewModel()
        {
            return new InstallPackEnterKeyViewModel(this, _legacyPackWizard, _processStarter, _bannedKeysAnalyticsCollector, _cultureInfo, _reactivateKeyService) {PackTitle = _commonTitle};
        }
    }
}

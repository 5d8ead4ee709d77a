/*
 * Builds the two-price remove-branding install flow, derived from RemoveBrandingViewModelsFactory
 * with only the starting screen overridden. The constructor passes the shared dependencies and
 * unlimited payments to the base. It also keeps its own copies of the navigation callback, sales
 * collector and unlimited payments, plus the one-year payments, the price and currency providers
 * and an IAnalyticsCollector. CreateStartingViewModel builds the screen from these fields and
 * takes its title from the base.
 */
using System;
using Common.Tools;
using Common.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using GAnalytics;
using GAnalytics.Common;
using Monetization.Payments;
using Monetization.Services.ReactivateKey;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class TwoPricesRemoveBrandingViewModelsFactory : RemoveBrandingViewModelsFactory
    {
        private readonly IWebPayment _oneYearPayPalWebPayment;
        private readonly IWebPayment _oneYearCardWebPayment;
        /// <summary>
        /// A second analytics dependency, of type IAnalyticsCollector, given only to the starting
        /// screen alongside the sales pipeline collector.
        /// </summary>
        private readonly IAnalyticsCollector _analyticCollector;
        /// <summary>
        /// Copies of values that also go to the base; the starting screen reads these fields, not
        /// base members.
        /// </summary>
        private readonly Action<ViewModelBase> _changeViewModel;
        private readonly AnalyticsCollectorBase _salesPipelineAnalyticsCollector;
        private readonly IPackTwoPricesProvider _packPricesProvider;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;

        /// <summary>
        /// No event source is accepted here, and the base call receives none.
        /// </summary>
        public TwoPricesRemoveBrandingViewModelsFactory(ActivationViewModelBase activationViewModel,
            Action<ViewModelBase> changeViewModel,  AnalyticsCollectorBase salesPipelineAnalyticsCollector, IProcessStarter processStarter,
         AnalyticsCollectorBase bannedKeysAnalyticsCollector, IPackTwoPricesProvider packPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider,
        IWebPayment unlimitedPayPalWebPayment, IWebPayment unlimitedCardWebPayment, IWebPayment oneYearPayPalWebPayment, IWebPayment oneYearCardWebPayment, string commonTitle, IAnalyticsCollector analyticCollector, System.Globalization.CultureInfo cultureInfo, IReactivateKeyService reactivateKeyService)
            : base(activationViewModel, changeViewModel, salesPipelineAnalyticsCollector, processStarter, bannedKeysAnalyticsCollector, unlimitedPayPalWebPayment, unlimitedCardWebPayment, cultureInfo, commonTitle, reactivateKeyService)
        {
            _changeViewModel = changeViewModel;
            _salesPipelineAnalyticsCollector = salesPipelineAnalyticsCollector;
            _packPricesProvider = packPricesProvider;
            _offerCurrencyProvider = offerCurrencyProvider;
            _unlimitedPayPalWebPayment = unlimitedPayPalWebPayment;
            _unlimitedCardWebPayment = unlimitedCardWebPayment;
            _oneYearPayPalWebPayment = oneYearPayPalWebPayment;
            _oneYearCardWebPayment = oneYearCardWebPayment;
            _analyticCollector = analyticCollector;
        }


        /// <summary>
        /// Payments go in as unlimited PayPal, unlimited card, one-year PayPal, one-year card.
        /// PackTitle is read from the base's СommonTitle, which this class never sets.
        /// </summary>
        public override ViewModelBase CreateStartingViewModel()
        {
            return new InstallTwoPricesRemoveBrandingStartingViewModel(this, _changeViewModel, _salesPipelineAnalyticsCollector, 
                _packPricesProvider, _offerCurrencyProvider, _unlimitedPayPalWebPayment, _unlimitedCardWebPayment, _oneYearPayPalWebPayment, _oneYearCardWebPayment,  _analyticCollector) { PackTitle = СommonTitle };
        }
    }
}

/*
 * Builds the two-price gold pack install flow, keeping the base GoldPackInstallViewModelsFactory
 * behavior and overriding only the starting screen. That screen gets the base's unlimited payments
 * plus this class's one-year payments, price provider, currency provider and IAnalytics instance.
 * It also gets the base's event source and navigation callback.
 */
using System;
using Analytics;
using Common.Tools;
using GAnalytics;
using Monetization.Payments;
using Monetization.Services.ReactivateKey;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class TwoPricesGoldPackViewModelsFactory : GoldPackInstallViewModelsFactory
    {
        /// <summary>
        /// Price, currency, one-year payment and IAnalytics dependencies, used only by the starting
        /// screen.
        /// </summary>
        private readonly IPackTwoPricesProvider _packPricesProvider;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly IWebPayment _oneYearPayPalWebPayment;
        private readonly IWebPayment _oneYearCardWebPayment;
        private readonly IAnalytics _analytics;

        /// <summary>
        /// All four payment parameters are IWebPayment, so the compiler would not catch the
        /// unlimited and one-year pairs being passed in each other's places.
        /// </summary>
        public TwoPricesGoldPackViewModelsFactory(GoldPackActivationViewModels.ActivationViewModelBase activationViewModel,
            Action<ViewModelBase> changeViewModel, AnalyticsCollectorBase salesPipelineAnalyticsCollector,
            string eventSource, IPackTwoPricesProvider packPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider, IProcessStarter processStarter,
            AnalyticsCollectorBase bannedKeysAnalyticsCollector, IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment, IWebPayment oneYearPayPalWebPayment, IWebPayment oneYearCardWebPayment, string commonTitle, IAnalytics analytics, System.Globalization.CultureInfo cultureInfo, IReactivateKeyService reactivateKeyService)
            : base(activationViewModel, changeViewModel, salesPipelineAnalyticsCollector, eventSource, processStarter, bannedKeysAnalyticsCollector, unlimitedPayPalWebPayment, unlimitedCardWebPayment, cultureInfo, commonTitle, reactivateKeyService)
        {
            _packPricesProvider = packPricesProvider;
            _offerCurrencyProvider = offerCurrencyProvider;
            _oneYearPayPalWebPayment = oneYearPayPalWebPayment;
            _oneYearCardWebPayment = oneYearCardWebPayment;
            _analytics = analytics;
            // The starting screen takes its title from CommonTitle, set here from the same
            // commonTitle that also goes to the base.
            CommonTitle = commonTitle;
        }

        /// <summary>
        /// Unlimited payments come from the base properties and one-year payments from this class's
        /// fields, in that order.
        /// </summary>
        public override ViewModelBase CreateStartingViewModel()
        {
            return new InstallTwoPricesGoldPackStartingViewModel(this, ChangeViewModel, SalesPipelineAnalyticsCollector,  _packPricesProvider, _offerCurrencyProvider, EventSource, UnlimitedPayPalWebPayment, UnlimitedCardWebPayment, _oneYearPayPalWebPayment, _oneYearCardWebPayment, _analytics) { PackTitle = CommonTitle };
        }

    }
}

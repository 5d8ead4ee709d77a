/*
 * Builds the two-price MP3 unblock pack install flow on top of GoldPackInstallViewModelsFactory,
 * overriding only the starting screen. The constructor hands the shared dependencies and the
 * unlimited payments to the base. It keeps the one-year payments, price provider and currency
 * provider itself, and CreateStartingViewModel combines both sets.
 */
using System;
using Common.Tools;
using Common.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using GAnalytics;
using Monetization.Payments;
using Monetization.Services.ReactivateKey;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class TwoPricesPackUnblockMP3ViewModelsFactory : GoldPackInstallViewModelsFactory
    {
        /// <summary>
        /// One-year payments, kept here because the base receives only the unlimited pair.
        /// </summary>
        private readonly IWebPayment _oneYearPayPalWebPayment;
        private readonly IWebPayment _oneYearCardWebPayment;
        private readonly IPackTwoPricesProvider _packPricesProvider;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;

        /// <summary>
        /// eventSource goes only to the base, and the starting screen built here is not given it.
        /// </summary>
        public TwoPricesPackUnblockMP3ViewModelsFactory(ActivationViewModelBase activationViewModel,
           Action<ViewModelBase> changeViewModel,  AnalyticsCollectorBase salesPipelineAnalyticsCollector,
           string eventSource, IProcessStarter processStarter,  AnalyticsCollectorBase bannedKeysAnalyticsCollector,
            IPackTwoPricesProvider packPricesProvider, IOfferCurrencyProvider offerCurrencyProvider,
           IWebPayment unlimitedPayPalWebPayment, IWebPayment unlimitedCardWebPayment, IWebPayment oneYearPayPalWebPayment, IWebPayment oneYearCardWebPayment, System.Globalization.CultureInfo cultureInfo, string commonTitle, IReactivateKeyService reactivateKeyService)
           : base(activationViewModel, changeViewModel, salesPipelineAnalyticsCollector, eventSource, processStarter, bannedKeysAnalyticsCollector, unlimitedPayPalWebPayment, unlimitedCardWebPayment, cultureInfo, commonTitle, reactivateKeyService)
        {
            _oneYearPayPalWebPayment = oneYearPayPalWebPayment;
            _oneYearCardWebPayment = oneYearCardWebPayment;
            // Sets the title the starting screen reads, from the same commonTitle that also goes
            // to the base.
            CommonTitle = commonTitle;
            _packPricesProvider = packPricesProvider;
            _offerCurrencyProvider = offerCurrencyProvider;
        }
        /// <summary>
        /// Argument order matters. The unlimited PayPal and card payments come before the one-year
        /// pair, and all four are IWebPayment, so a swap would still compile.
        /// </summary>
        public override ViewModelBase CreateStartingViewModel()
        {
            return new InstallTwoPricesPackUnblockMP3StartingViewModel(this, ChangeViewModel, SalesPipelineAnalyticsCollector, _packPricesProvider, _offerCurrencyProvider, UnlimitedPayPalWebPayment, UnlimitedCardWebPayment, _oneYearPayPalWebPayment, _oneYearCardWebPayment) { PackTitle = CommonTitle };

        }
    }
}

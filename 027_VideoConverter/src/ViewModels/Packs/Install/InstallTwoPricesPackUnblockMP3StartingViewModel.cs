/*
 * Two-price purchase form for the MP3 unlock pack. The inherited option flags choose between
 * one-year and unlimited payments for PayPal or card. Every event goes through the collector held
 * by the base class.
 */
using GAnalytics;
using GAnalytics.Common;
using Common.ViewModels;
using Common.Tools;
using System;

using Monetization.Payments;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class InstallTwoPricesPackUnblockMP3StartingViewModel : InstallTwoPricesPackStartingViewModelBase, IShowPurchaseFormStatisticsSender
    {
        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;
        private readonly IWebPayment _oneYearPayPalWebPayment;
        private readonly IWebPayment _oneYearCardWebPayment;

        public InstallTwoPricesPackUnblockMP3StartingViewModel(
            IPackInstallViewModelsFactory viewModelFactory,
            Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase analyticsCollector,
            IPackTwoPricesProvider packPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider,
            IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment,
            IWebPayment oneYearPayPalWebPayment,
            IWebPayment oneYearCardWebPayment)
                : base(viewModelFactory, changeViewModel, analyticsCollector, packPricesProvider, offerCurrencyProvider,
                629, 505)
        {
            _unlimitedPayPalWebPayment = unlimitedPayPalWebPayment;
            _unlimitedCardWebPayment = unlimitedCardWebPayment;
            _oneYearPayPalWebPayment = oneYearPayPalWebPayment;
            _oneYearCardWebPayment = oneYearCardWebPayment;

            // Starts on unlimited, which also sets the activation price to the unlimited price.
            SecondOptionChecked = true;
        }

        /// <summary>
        /// Sends a single show-form event with no source or option detail.
        /// </summary>
        public void SendShowPurchaseFormStatistics()
        {
            AnalyticsCollector.Send(ApplicationEvents.VC_MP3_UNLOCK_PACK_SHOW_THE_FORM);
        }

        /// <summary>
        /// SecondOptionChecked false selects the one-year payment and true selects the unlimited
        /// one; the card hook below follows the same rule.
        /// </summary>
        protected override IWebPayment GetPayPalPayment()
        {
            if(SecondOptionChecked == false)
            {
                return _oneYearPayPalWebPayment;
            }
            else
            {
                return _unlimitedPayPalWebPayment;
            }
        }

        protected override IWebPayment GetFastSpringPayment()
        {
            if (SecondOptionChecked == false)
            {
                return _oneYearCardWebPayment;
            }
            else
            {
                return _unlimitedCardWebPayment;
            }
        }

        protected override void SendActivateStatistics()
        {
            // The finish event carries SecondOptionChecked as its extra value, so true means
            // unlimited and false means one-year.
            AnalyticsCollector.Send(
                ApplicationEvents.VC_MP3_UNLOCK_PACK_BUY_PACK_FINISH,
                SecondOptionChecked);
        }

        protected override void SendActivateByCardStatistics()
        {
            // Same pairing as the PayPal event, under the by-card event name.
            AnalyticsCollector.Send(
                ApplicationEvents.VC_MP3_UNLOCK_PACK_BUY_PACK_FINISH_BY_CARD,
                SecondOptionChecked);
        }
    }
}

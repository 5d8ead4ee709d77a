/*
 * Purchase form for the gold pack with a one-year option and an unlimited option; it starts on
 * unlimited. The selected option decides which of four payments the PayPal and card hooks return,
 * and which click event is sent. Events go to an IAnalytics handler. The event source string given
 * at construction picks the show-form event and sets the watermark flag on click events.
 */
using Analytics;
using Analytics.Events.FVC;
using GAnalytics;
using Common.ViewModels;
using Common.Tools;
using System;

using Monetization.Payments;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class InstallTwoPricesGoldPackStartingViewModel : InstallTwoPricesPackStartingViewModelBase, IShowPurchaseFormStatisticsSender
    {
        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;
        private readonly IWebPayment _oneYearPayPalWebPayment;
        private readonly IWebPayment _oneYearCardWebPayment;
        private readonly IAnalytics _analytics;
        /// <summary>
        /// Free-text purchase source, compared exactly in the show-form switch and searched for
        /// "watermark" when building click events.
        /// </summary>
        private readonly string _eventSource;

        public InstallTwoPricesGoldPackStartingViewModel(
            IPackInstallViewModelsFactory viewModelFactory, Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase analyticsCollector, IPackTwoPricesProvider packPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider, string eventSource, IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment, IWebPayment oneYearPayPalWebPayment, IWebPayment oneYearCardWebPayment,
            IAnalytics analytics)
            : base(viewModelFactory, changeViewModel, analyticsCollector, packPricesProvider, offerCurrencyProvider,
                629, 505)
        {
            _unlimitedPayPalWebPayment = unlimitedPayPalWebPayment;
            _unlimitedCardWebPayment = unlimitedCardWebPayment;
            _oneYearPayPalWebPayment = oneYearPayPalWebPayment;
            _oneYearCardWebPayment = oneYearCardWebPayment;
            _analytics = analytics;
            _eventSource = eventSource;

            // Starts on unlimited. The base setter also writes the unlimited price into the shared
            // activation view model.
            SecondOptionChecked = true;
        }

        public void SendShowPurchaseFormStatistics()
        {
            IEvent analyticsEvent;
            // Exact, case-sensitive match against fixed strings that include the leading "; ". Any
            // other value, including a null source, falls to the generic show-purchase event.
            switch (_eventSource)
            {
                case "; From menu":
                    analyticsEvent = new GoldPackShowPurchaseFromMenuEvent();
                    break;
                case "; From ads":
                    analyticsEvent = new GoldPackShowPurchaseFromAdsEvent();
                    break;
                case "; From DVD":
                    analyticsEvent = new GoldPackShowPurchaseFromDvdEvent();
                    break;
                case "; From conversion":
                    analyticsEvent = new GoldPackShowPurchaseFromConversionEvent();
                    break;
                case "; From custom watermark":
                    analyticsEvent = new GoldPackShowPurchaseFromCustomWatermarkEvent();
                    break;
                default:
                    analyticsEvent = new GoldPackShowPurchaseEvent();
                    break;
            }

            _analytics.HandleEvent(analyticsEvent);
        }

        protected override IWebPayment GetPayPalPayment()
        {
		    // An unchecked second option means the one-year offer; a checked one means unlimited.
		    // The card hook below follows the same rule.
		    if (SecondOptionChecked == false)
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

        /// <summary>
        /// Both statistics hooks share one builder that differs only in the payment channel flag.
        /// </summary>
        protected override void SendActivateByCardStatistics()
        {
            SendActivateStatisticsInternal(true);
        }

        protected override void SendActivateStatistics()
        {
            SendActivateStatisticsInternal(false);
        }

        private void SendActivateStatisticsInternal(bool byCard)
        {
            // For example, "; From custom watermark" sets the flag and "; From menu" does not.
            // Unlike the switch above, this call needs a non-null source.
            var isWatermarkEvent = _eventSource.Contains("watermark");
            IEvent ev;
            // Four outcomes: card or PayPal, each with unlimited or one-year, and all carry the
            // watermark flag.
            if (byCard)
            {
                ev = SecondOptionChecked ? 
                    new GoldPackFastSpringUnlimitedClickEvent(isWatermarkEvent) : 
                    new GoldPackFastSpringOneYearClickEvent(isWatermarkEvent);
            }
            else
            {
                ev = SecondOptionChecked ? 
                    new GoldPackPayPalUnlimitedClickEvent(isWatermarkEvent) : 
                    new GoldPackPayPalOneYearClickEvent(isWatermarkEvent);
            }

            _analytics.HandleEvent(ev);
        }
    }
}

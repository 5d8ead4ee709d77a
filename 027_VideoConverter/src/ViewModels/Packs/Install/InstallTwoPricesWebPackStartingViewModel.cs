/*
 * Two-price purchase form for the web pack, built through the legacy wizard constructor with a 629
 * by 415 window. It hides extra features and returns one-year or unlimited payments chosen by the
 * inherited option flags. It sends fixed web-pack events through the base collector.
 */
using Analytics;
using Analytics.Events.FVC;
using GAnalytics;
using GAnalytics.Common;
using Common.ViewModels;
using Common.Tools;

using Monetization.Payments;
using VideoConverter.ViewModels.Packs.Install.Wizard;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class InstallTwoPricesWebPackStartingViewModel : InstallTwoPricesPackStartingViewModelBase, IShowPurchaseFormStatisticsSender
    {
        /// <summary>
        /// Inside this class these constants hide the inherited window size properties by name, and
        /// they are only passed to the base.
        /// </summary>
        private const int WindowWidth = 629;
        private const int WindowHeight = 415;

        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;
        private readonly IWebPayment _oneYearPayPalWebPayment;
        private readonly IWebPayment _oneYearCardWebPayment;

        public InstallTwoPricesWebPackStartingViewModel(
            IPackInstallViewModelsFactory viewModelFactory,
            AnalyticsCollectorBase analyticsCollector,
            IPackTwoPricesProvider packPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider,
            IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment,
            IWebPayment oneYearPayPalWebPayment,
            IWebPayment oneYearCardWebPayment,
            ILegacyPackWizard legacyPackWizard)
            : base(viewModelFactory, analyticsCollector, packPricesProvider, offerCurrencyProvider, legacyPackWizard,
                WindowWidth, WindowHeight)
        {
            _unlimitedPayPalWebPayment = unlimitedPayPalWebPayment;
            _unlimitedCardWebPayment = unlimitedCardWebPayment;
            _oneYearPayPalWebPayment = oneYearPayPalWebPayment;
            _oneYearCardWebPayment = oneYearCardWebPayment;

            // Starts on unlimited, which also writes the unlimited price into the activation view
            // model.
            SecondOptionChecked = true;
        }

        public void SendShowPurchaseFormStatistics()
        {
            // One show-form event, with no purchase source attached.
            AnalyticsCollector.Send(ApplicationEvents.WEB_PACK_SHOW_THE_FORM);
        }

        public override bool IsExtraFeaturesVisible
        {
            get { return false; }
        }

        /// <summary>
        /// A false second option selects one-year and true selects unlimited; the card hook below
        /// follows the same rule.
        /// </summary>
        protected override IWebPayment GetPayPalPayment()
        {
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

        protected override void SendActivateByCardStatistics()
        {
            // Unlike the speed and MP3 forms, these finish events carry neither the chosen option
            // nor its price.
            AnalyticsCollector.Send(ApplicationEvents.WEB_PACK_BUY_PACK_FINISH_BY_CARD);
        }

        protected override void SendActivateStatistics()
        {
            AnalyticsCollector.Send(ApplicationEvents.WEB_PACK_BUY_PACK_FINISH);
        }
    }
}

/*
 * Two-price purchase form for the speed pack, built through the legacy wizard constructor with a
 * 629 by 415 window. It hides extra features and sends no show-form event. The inherited option
 * flags pick a one-year or unlimited payment. Each purchase reports a purchase-success event
 * naming the pack, the payment channel and the chosen price string.
 */
using GAnalytics;
using GAnalytics.Common;
using Common.ViewModels;
using VideoConverter.ViewModels.Packs.Install.Wizard;
using Common.Tools;

using Monetization.Payments;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class InstallTwoPricesSuperSpeedPackStartingViewModel : InstallTwoPricesPackStartingViewModelBase, IShowPurchaseFormStatisticsSender
    {
        /// <summary>
        /// Inside this class these constants hide the inherited WindowWidth and WindowHeight
        /// properties by name; they only feed the base constructor.
        /// </summary>
        private const int WindowWidth = 629;
        private const int WindowHeight = 415;

        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;
        private readonly IWebPayment _oneYearPayPalWebPayment;
        private readonly IWebPayment _oneYearCardWebPayment;

        public InstallTwoPricesSuperSpeedPackStartingViewModel(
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

            // Starts on unlimited, which also puts the unlimited price into the activation view
            // model.
            SecondOptionChecked = true;
        }

        /// <summary>
        /// Left empty to meet IShowPurchaseFormStatisticsSender, so calls report nothing.
        /// </summary>
        public void SendShowPurchaseFormStatistics()
        {
            // Nothing
        }

        public override bool IsExtraFeaturesVisible
        {
            get { return false; }
        }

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
            // The card path tags the channel "FS". The price is the invariant-culture string of
            // the selected option, for example "29.95" when unlimited is checked and priced at
            // 29.95.
            AnalyticsCollector.Send(ApplicationEvents.PURCHASE_SUCCESS, "Speed Pack", "FS", SecondOptionChecked ? UnlimitedPrice : OneYearPrice);
        }

        protected override void SendActivateStatistics()
        {
            // The PayPal path sends the same event tagged "PP".
            AnalyticsCollector.Send(ApplicationEvents.PURCHASE_SUCCESS, "Speed Pack", "PP", SecondOptionChecked ? UnlimitedPrice : OneYearPrice);
        }
    }
}

/*
 * Drives the subtitles pack's two-price purchase screen. The base class runs the shared flow, and
 * this class supplies the analytics events and picks which of four payments to use.
 * SecondOptionChecked chooses between the unlimited and one-year offers. It starts true, and both
 * payment getters and both activation events read it at the moment they run.
 */
using Common.Tools;
using VideoConverter.ViewModels.Packs.Install.Wizard;
using GAnalytics;
using GAnalytics.Common;
using Monetization.Payments;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class InstallTwoPricesSubtitlesPackStartingViewModel : InstallTwoPricesPackStartingViewModelBase,
        IShowPurchaseFormStatisticsSender
    {
        /// <summary>
        /// Unlimited offer payments, returned while SecondOptionChecked is true.
        /// </summary>
        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;
        /// <summary>
        /// One-year offer payments, returned while SecondOptionChecked is false.
        /// </summary>
        private readonly IWebPayment _oneYearPayPalWebPayment;
        private readonly IWebPayment _oneYearCardWebPayment;
        /// <summary>
        /// Sent as the payload of the event raised when the purchase form is shown.
        /// </summary>
        private readonly string _eventSource;

        /// <summary>
        /// The two fixed numbers given to the base are the same for every instance, and the other
        /// arguments pass straight through.
        /// </summary>
        public InstallTwoPricesSubtitlesPackStartingViewModel(IPackInstallViewModelsFactory viewModelFactory,
            AnalyticsCollectorBase analyticsCollector, string eventSource, IPackTwoPricesProvider packPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider, IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment, IWebPayment oneYearPayPalWebPayment,
            IWebPayment oneYearCardWebPayment,
            ILegacyPackWizard legacyPackWizard)
            : base(viewModelFactory, analyticsCollector, packPricesProvider, offerCurrencyProvider, legacyPackWizard, 629, 505)
        {
            _unlimitedPayPalWebPayment = unlimitedPayPalWebPayment;
            _unlimitedCardWebPayment = unlimitedCardWebPayment;
            _oneYearPayPalWebPayment = oneYearPayPalWebPayment;
            _oneYearCardWebPayment = oneYearCardWebPayment;
            _eventSource = eventSource;
            // The unlimited offer is preselected, so a user who never changes the choice gets the
            // unlimited PayPal or card payment.
            SecondOptionChecked = true;
        }
        

        public void SendShowPurchaseFormStatistics()
        {
            AnalyticsCollector.Send(ApplicationEvents.ShowSubtitlesInstallationFormSales, _eventSource);
        }

        /// <summary>
        /// The payload is the option flag, so true marks an unlimited activation and false a
        /// one-year one.
        /// </summary>
        protected override void SendActivateStatistics()
        {
            AnalyticsCollector.Send(ApplicationEvents.ActivateSubtitlesSales, SecondOptionChecked);
        }

        protected override void SendActivateByCardStatistics()
        {
            AnalyticsCollector.Send(ApplicationEvents.ActivateSubtitlesByCardSales, SecondOptionChecked);
        }

        /// <summary>
        /// Example: with the default SecondOptionChecked = true this returns
        /// _unlimitedPayPalWebPayment. Once the user picks the first option it returns
        /// _oneYearPayPalWebPayment.
        /// </summary>
        protected override IWebPayment GetPayPalPayment()
        {
            return SecondOptionChecked ? _unlimitedPayPalWebPayment : _oneYearPayPalWebPayment;
        }

        /// <summary>
        /// Makes the same choice as GetPayPalPayment, but between the two card payments.
        /// </summary>
        protected override IWebPayment GetFastSpringPayment()
        {
            return SecondOptionChecked ? _unlimitedCardWebPayment : _oneYearCardWebPayment;
        }
    }
}

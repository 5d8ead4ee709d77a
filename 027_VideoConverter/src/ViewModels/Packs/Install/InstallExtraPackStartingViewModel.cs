/*
 * Starting screen of the exit popup install flow. It returns the two web payments supplied by the
 * factory from the base class's payment hooks. It reports PayPal clicks, card clicks and closing
 * as separate exit-popup events with the same ver2 prefix as the show event.
 */
using System;
using Common.Statistics;
using Common.Tools;
using GAnalytics.GAnalytics;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class InstallExtraPackStartingViewModel : InstallGoldPackStartingViewModelBase
    {
        /// <summary>
        /// Readonly, so the payment returned by GetPayPalPayment stays the same for the life of the
        /// view model.
        /// </summary>
        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;

        public InstallExtraPackStartingViewModel(IPackInstallViewModelsFactory viewModelFactory,
            Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase gAnalyticsCollector,
            Func<string, string> differentOriginEventActionStringBuilder,
            IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment)
            : base(viewModelFactory, changeViewModel, gAnalyticsCollector, differentOriginEventActionStringBuilder)
        {
            _unlimitedPayPalWebPayment = unlimitedPayPalWebPayment;
            _unlimitedCardWebPayment = unlimitedCardWebPayment;
            // Assigned after the base constructor has run, so this height replaces any value the
            // base sets.
            WindowHeight = 450;
        }

        protected override IWebPayment GetPayPalPayment()
        {
            return _unlimitedPayPalWebPayment;
        }

        protected override IWebPayment GetFastSpringPayment()
        {
            return _unlimitedCardWebPayment;
        }

        protected override void SendActivateStatistics()
        {
            // Reports the PayPal choice; the card choice has its own hook below with a different
            // event name.
            _gAnalyticsCollector.Send(new ExitPopupEventHit("exit_popup_ver2_clicked_paypal"));
        }

        protected override void SendActivateByCardStatistics()
        {
            _gAnalyticsCollector.Send(new ExitPopupEventHit("exit_popup_ver2_clicked_card"));
        }

        protected override void AfterCloseCommandExecute()
        {
            // Sends the closed event so the popup's show, click and close hits can be counted
            // together.
            _gAnalyticsCollector.Send(new ExitPopupEventHit("exit_popup_ver2_closed"));
        }
    }
}

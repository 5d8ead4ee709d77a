/*
 * This screen matches variant B in construction and in when each event fires, but it labels every
 * analytics event "Test C". Keeping the action names ("show_purchase_form", "clicked_pp",
 * "clicked_fs", "closed") identical across variants lets the same action be compared by label
 * alone. The base view model triggers the protected overrides. Callers use the interface to send
 * the purchase-form event.
 */
using System;
using Common.Statistics;
using Common.Tools;
using GAnalytics;

namespace VideoConverter.ViewModels.Packs.Install.RemoveBranding
{
    public class InstallTwoPricesRemoveBrandingStartingViewModelVarC : InstallTwoPricesRemoveBrandingStartingViewModel, IShowPurchaseFormStatisticsSender
    {
        public InstallTwoPricesRemoveBrandingStartingViewModelVarC(IPackInstallViewModelsFactory viewModelFactory,
            Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase gAnalyticsCollector,
            Func<string, string> differentOriginEventActionStringBuilder,
            IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment,
            IWebPayment oneYearPayPalWebPayment,
            IWebPayment oneYearCardWebPayment
            )
            : base(
                viewModelFactory,
                changeViewModel,
                gAnalyticsCollector,
                differentOriginEventActionStringBuilder,
                unlimitedPayPalWebPayment,
                unlimitedCardWebPayment,
                oneYearPayPalWebPayment,
                oneYearCardWebPayment
                )
        {
            // Set after the base constructor, so the split-test controls show no matter what the
            // base assigned.
            IsRemoveBrandingSplitTestControlsVisible = true;
        }

        /// <summary>
        /// This is the interface member; it fires only when some caller asks for it.
        /// </summary>
        public void SendShowPurchaseFormStatistics()
        {
            _gAnalyticsCollector.Send(new EventHitAbc("Test C", "show_purchase_form"));
        }

        protected override void SendActivateStatistics()
        {
            _gAnalyticsCollector.Send(new EventHitAbc("Test C", "clicked_pp"));
        }

        protected override void SendActivateByCardStatistics()
        {
            // This replaces the base card-activate statistics entirely, because the base method is
            // not invoked.
            _gAnalyticsCollector.Send(new EventHitAbc("Test C", "clicked_fs"));
        }

        protected override void AfterCloseCommandExecute()
        {
            _gAnalyticsCollector.Send(new EventHitAbc("Test C", "closed"));
        }
    }
}

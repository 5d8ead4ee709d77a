/*
 * A split-test variant of the two-price remove-branding starting screen. It passes every
 * constructor argument unchanged to the base view model, turns on the split-test controls, and
 * labels each analytics event it sends "Test B". The base class decides when the activate,
 * card-activate and close hooks run; this class only changes what they send. The purchase-form
 * event goes out through the public interface method, which nothing in this class calls.
 */
using System;
using Common.Statistics;
using Common.Tools;
using GAnalytics;

namespace VideoConverter.ViewModels.Packs.Install.RemoveBranding
{
    public class InstallTwoPricesRemoveBrandingStartingViewModelVarB : InstallTwoPricesRemoveBrandingStartingViewModel, IShowPurchaseFormStatisticsSender
    {
        public InstallTwoPricesRemoveBrandingStartingViewModelVarB(IPackInstallViewModelsFactory viewModelFactory,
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
            // This runs after the base constructor, so it overrides any value the base set and
            // shows the split-test controls for this variant.
            IsRemoveBrandingSplitTestControlsVisible = true;
        }

        public void SendShowPurchaseFormStatistics()
        {
            _gAnalyticsCollector.Send(new EventHitAbc("Test B", "show_purchase_form"));
        }

        protected override void SendActivateStatistics()
        {
            // The base method is not called, so only this "Test B" event is sent. Variant B's
            // clicks stay counted apart from variant C's.
            _gAnalyticsCollector.Send(new EventHitAbc("Test B", "clicked_pp"));
        }

        protected override void SendActivateByCardStatistics()
        {
            _gAnalyticsCollector.Send(new EventHitAbc("Test B", "clicked_fs"));
        }

        protected override void AfterCloseCommandExecute()
        {
            // This sends only the closed event; whatever the base implementation does is skipped.
            _gAnalyticsCollector.Send(new EventHitAbc("Test B", "closed"));
        }
    }
}

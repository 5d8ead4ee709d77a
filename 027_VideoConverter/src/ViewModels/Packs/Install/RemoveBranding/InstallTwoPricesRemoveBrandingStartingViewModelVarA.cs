/*
 * Variant A of the two-price remove-branding starting view model. It turns on the split-test
 * controls and sends a "Test A" analytics event for showing the form, activating, activating by
 * card, and closing. The constructor forwards all eight arguments unchanged to
 * InstallTwoPricesRemoveBrandingStartingViewModel.
 */
using Common.Statistics;
using Common.Tools;

using GAnalytics;
using GAnalytics.Parameters;

using ConverterCommon.Statistics;

using System;

namespace VideoConverter.ViewModels.Packs.Install.RemoveBranding
{
    public class InstallTwoPricesRemoveBrandingStartingViewModelVarA : InstallTwoPricesRemoveBrandingStartingViewModel, IShowPurchaseFormStatisticsSender
    {
        public InstallTwoPricesRemoveBrandingStartingViewModelVarA(
            IPackInstallViewModelsFactory viewModelFactory,
            Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase gAnalyticsCollector,
            Func<string, string> differentOriginEventActionStringBuilder,
            IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment,
            IWebPayment oneYearPayPalWebPayment,
            IWebPayment oneYearCardWebPayment)
            : base(
            viewModelFactory,
            changeViewModel,
            gAnalyticsCollector,
            differentOriginEventActionStringBuilder,
            unlimitedPayPalWebPayment,
            unlimitedCardWebPayment,
            oneYearPayPalWebPayment,
            oneYearCardWebPayment)
        {
            // The only state this variant sets, assigned after the base constructor so the
            // split-test controls show from the start.
            IsRemoveBrandingSplitTestControlsVisible = true;
        }

        /// <summary>
        /// Satisfies IShowPurchaseFormStatisticsSender by only sending the event; the caller
        /// decides when the form counts as shown.
        /// </summary>
        public void SendShowPurchaseFormStatistics()
        {
            _gAnalyticsCollector.Send(
                new EventHitAbc("Test A", "show_purchase_form"));
        }

        /// <summary>
        /// These overrides replace the base statistics, each sending one event under the same "Test
        /// A" category.
        /// </summary>
        protected override void SendActivateStatistics()
        {
            _gAnalyticsCollector.Send(
                new EventHitAbc("Test A", "clicked_pp"));
        }

        protected override void SendActivateByCardStatistics()
        {
            _gAnalyticsCollector.Send(
                new EventHitAbc("Test A", "clicked_fs"));
        }

        protected override void AfterCloseCommandExecute()
        {
            _gAnalyticsCollector.Send(
                new EventHitAbc("Test A", "closed"));
        }
    }
}

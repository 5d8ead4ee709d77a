/*
 * Specialises the gold pack install factory for the exit popup. The constructor forwards every
 * dependency unchanged and fixes the split-test variant. CreateStartingViewModel returns the
 * exit-specific starting screen. That screen receives the factory itself, the change-view
 * callback, the sales-pipeline collector, the event name builder and both web payments.
 */
using System;
using Common.Services.SplitTest;
using Common.Tools;
using GAnalytics.GAnalytics;
using VideoConverter.ViewModels.GoldPackActivationViewModels;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class GoldPackInstallOnExitViewModelsFactory : GoldPackInstallViewModelsFactory
    {
        public GoldPackInstallOnExitViewModelsFactory(
            ActivationViewModelBase activationViewModel,
            Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase salesPipelineAnalyticsCollector,
            Func<string, string> differentOriginEventActionStringBuilder,
            IProcessStarter processStarter,
            AnalyticsCollectorBase bannedKeysAnalyticsCollector,
            IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment)
            : base(
                activationViewModel, 
                changeViewModel,
                salesPipelineAnalyticsCollector,
                differentOriginEventActionStringBuilder,
                processStarter, 
                bannedKeysAnalyticsCollector,
                unlimitedPayPalWebPayment,
                unlimitedCardWebPayment, 
                SplitTestVariant.NoBoldLink)
        {
        }

        public override ViewModelBase CreateStartingViewModel()
        {
            // The process starter and the banned-keys collector are not passed to this view model;
            // only the listed inherited fields are.
            var viewModel = new InstallExtraPackStartingViewModel(this, 
                _changeViewModel, _salesPipelineAnalyticsCollector, _differentOriginEventActionStringBuilder,
                _unlimitedPayPalWebPayment, _unlimitedCardWebPayment)
            {
                PackTitle = MiroVia.TitleGoldPackOnExit
            };

            return viewModel;
        }
    }
}

/*
 * Base for single-offer pack purchase forms that fixes the window at 629 by 505 and sets two
 * display flags.
 */
using System;
using Common.ViewModels;
using GAnalytics;

namespace VideoConverter.ViewModels.Packs.Install
{
    public abstract class InstallGoldPackStartingViewModelBase : InstallPackStartingViewModel
    {
        protected InstallGoldPackStartingViewModelBase(
            IPackInstallViewModelsFactory viewModelFactory, 
            Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase analyticsCollector)
            : base(
                viewModelFactory, 
                changeViewModel,
                analyticsCollector,
                629, 
                505)
        {
            // The match is exact: only the pt-BR, ja-JP and es-ES culture strings turn the
            // five-feature flag off, so pt-PT keeps it on.
            IsFiveFeatureEnabledForCurrentLanguage = !(Common.ApplicationSettings.Instance.Culture == "pt-BR" ||
                Common.ApplicationSettings.Instance.Culture == "ja-JP" || Common.ApplicationSettings.Instance.Culture == "es-ES");
            // Derived forms may turn this on through the protected setter, as the super sale form
            // does.
            IsTwoButtonPaymentMode = false;
        }

        public bool IsTwoButtonPaymentMode { get; protected set; }
    }
}

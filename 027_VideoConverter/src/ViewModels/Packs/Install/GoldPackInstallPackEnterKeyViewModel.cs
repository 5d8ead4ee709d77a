/*
 * Key-entry view model for the gold pack that passes every dependency to the base unchanged and
 * only switches on the inherited referral flag.
 */
using System;
using System.Globalization;
using Common.Tools;
using GAnalytics;
using Monetization.Services.ReactivateKey;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class GoldPackInstallPackEnterKeyViewModel : InstallPackEnterKeyViewModel
    {
        public GoldPackInstallPackEnterKeyViewModel(IPackInstallViewModelsFactory viewModelFactory, Action<ViewModelBase> changeViewModel, IProcessStarter processStarter, AnalyticsCollectorBase bannedKeysAnalyticsCollector, CultureInfo cultureInfo, IReactivateKeyService reactivateKeyService)
            : base(viewModelFactory, changeViewModel, processStarter, bannedKeysAnalyticsCollector, cultureInfo, reactivateKeyService)
        {
            // This is set after the base constructor finishes, so code inside that constructor
            // still sees the earlier value.
            _referralSystemIsEnabled = true;
        }
    }
}

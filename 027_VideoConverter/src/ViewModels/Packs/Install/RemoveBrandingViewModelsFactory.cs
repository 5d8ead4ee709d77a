using System;
using System.Globalization;
using Common.Tools;
using GAnalytics;
using global::Monetization.Services.ReactivateKey;
using VideoConverter.ViewModels.GoldPackActivationViewModels;

namespace VideoConverter.ViewModels.Packs.Install
{
    /// <summary>
    /// The newer base of the remove-branding factories (the older copy is in InstallRemoveBrandingViewModels.cs): the Gold family's
    /// install flow, with no event source, under the remove-branding title.
    /// </summary>
    public abstract class RemoveBrandingViewModelsFactory : GoldPackInstallViewModelsFactory
    {
        protected RemoveBrandingViewModelsFactory(ActivationViewModelBase activationViewModel, Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase salesPipelineAnalyticsCollector, IProcessStarter processStarter, AnalyticsCollectorBase bannedKeysAnalyticsCollector,
            IWebPayment unlimitedPayPalWebPayment, IWebPayment unlimitedCardWebPayment, CultureInfo cultureInfo, string commonTitle,
            IReactivateKeyService reactivateKeyService)
            : base(activationViewModel, changeViewModel, salesPipelineAnalyticsCollector, null, processStarter, bannedKeysAnalyticsCollector,
                unlimitedPayPalWebPayment, unlimitedCardWebPayment, cultureInfo, commonTitle, reactivateKeyService)
        {
        }

        protected string СommonTitle => CommonTitle;
    }
}

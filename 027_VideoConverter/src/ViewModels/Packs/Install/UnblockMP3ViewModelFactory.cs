/*
 * Builds the single-price MP3 unblock pack install flow, reusing GoldPackInstallViewModelsFactory
 * and overriding only the starting screen.
 */
using System;
using System.Windows.Controls;
using Common.Tools;
using Common.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using GAnalytics;
using Monetization.Services.ReactivateKey;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class UnblockMP3ViewModelFactory : GoldPackInstallViewModelsFactory
    {

        /// <summary>
        /// defaultWebPayment and cardWebPayment go to the base in the positions where the other
        /// subclasses pass their unlimited PayPal and card payments. That is why they come back as
        /// UnlimitedPayPalWebPayment and UnlimitedCardWebPayment.
        /// </summary>
        public UnblockMP3ViewModelFactory(ActivationViewModelBase activationViewModel,
           Action<ViewModelBase> changeViewModel, AnalyticsCollectorBase salesPipelineAnalyticsCollector, 
            string eventSource, IProcessStarter processStarter, 
            AnalyticsCollectorBase bannedKeysAnalyticsCollector, IWebPayment defaultWebPayment,
            IWebPayment cardWebPayment, System.Globalization.CultureInfo cultureInfo, string commonTitle, IReactivateKeyService reactivateKeyService)
           : base(activationViewModel, changeViewModel, salesPipelineAnalyticsCollector, eventSource, processStarter, bannedKeysAnalyticsCollector, defaultWebPayment, cardWebPayment, cultureInfo, commonTitle, reactivateKeyService)
        {
            CommonTitle = commonTitle;
        }

        /// <summary>
        /// Only the two payments read back from the base are passed, with no price or currency
        /// provider.
        /// </summary>
        public override ViewModelBase CreateStartingViewModel()
        {
            return new InstallPackUnblockMP3StartingViewModel(this, ChangeViewModel, SalesPipelineAnalyticsCollector, UnlimitedPayPalWebPayment, UnlimitedCardWebPayment) { PackTitle = CommonTitle };
        }
    }


  
}

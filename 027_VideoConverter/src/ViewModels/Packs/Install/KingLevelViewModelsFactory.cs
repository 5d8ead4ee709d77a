/*
 * Builds the king-level pack install flow by reusing GoldPackInstallViewModelsFactory and
 * replacing only the starting screen. That screen is built from the base's navigation callback,
 * sales analytics collector and unlimited payments.
 */
using System;
using Common.Tools;
using Common.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using GAnalytics;
using Monetization.Services.ReactivateKey;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class KingLevelViewModelsFactory : GoldPackInstallViewModelsFactory
    {
        /// <summary>
        /// Holds no state of its own, and every argument, including eventSource and commonTitle,
        /// goes only to the base constructor.
        /// </summary>
        public KingLevelViewModelsFactory(ActivationViewModelBase activationViewModel, Action<ViewModelBase> changeViewModel, AnalyticsCollectorBase salesPipelineAnalyticsCollector, string eventSource, IProcessStarter processStarter, AnalyticsCollectorBase bannedKeysAnalyticsCollector, IWebPayment unlimitedPayPalWebPayment, IWebPayment unlimitedCardWebPayment, System.Globalization.CultureInfo cultureInfo, string commonTitle, IReactivateKeyService reactivateKeyService)
            : base(activationViewModel, changeViewModel, salesPipelineAnalyticsCollector, eventSource, processStarter, bannedKeysAnalyticsCollector, unlimitedPayPalWebPayment, unlimitedCardWebPayment, cultureInfo, commonTitle, reactivateKeyService)
        {
        }

        /// <summary>
        /// Builds a new screen on each call, so callers never share an instance.
        /// </summary>
        public override ViewModelBase CreateStartingViewModel()
        {
            // Only the unlimited payments are passed, so this screen has a single price. The title
            // is MiroVia.TitleGoldPackOnExit, not the commonTitle given to the constructor.
            return new InstallKingLevelPackStartingViewModel(this, ChangeViewModel, SalesPipelineAnalyticsCollector, UnlimitedPayPalWebPayment, UnlimitedCardWebPayment) { PackTitle = MiroVia.TitleGoldPackOnExit };
        }
    }
}

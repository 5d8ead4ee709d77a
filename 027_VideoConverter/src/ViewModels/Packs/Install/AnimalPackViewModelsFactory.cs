/*
 * A view-model factory for the Animal Pack flow that passes every dependency unchanged to
 * GoldPackInstallViewModelsFactory and changes only the starting view model. AnimalPack.Install
 * builds it with one PayPal and one card payment.
 */
using System;

using Common.Tools;

using VideoConverter.Tools;
using VideoConverter.ViewModels.GoldPackActivationViewModels;

using GAnalytics;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class AnimalPackViewModelsFactory : GoldPackInstallViewModelsFactory
    {
        public AnimalPackViewModelsFactory(
            ActivationViewModelBase activationViewModel,
            Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase salesPipelineAnalyticsCollector,
            Func<string, string> differentOriginEventActionStringBuilder,
            IProcessStarter processStarter,
            AnalyticsCollectorBase bannedKeysAnalyticsCollector,
            IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment) : base(
                activationViewModel, 
                changeViewModel, 
                salesPipelineAnalyticsCollector, 
                differentOriginEventActionStringBuilder, 
                processStarter, 
                bannedKeysAnalyticsCollector, 
                unlimitedPayPalWebPayment, 
                unlimitedCardWebPayment)
        {
        }

        /// <summary>
        /// Reads the fields the base class stored, so the constructor's arguments reach
        /// InstallAnimalPackStartingViewModel; passing this hands that view model its own factory.
        /// </summary>
        public override ViewModelBase CreateStartingViewModel()
        {
            // Each call builds a new instance. PackTitle is set by the initializer after the
            // constructor runs, so the constructor sees its prior value.
            return new InstallAnimalPackStartingViewModel(
                this,
                _changeViewModel,
                _salesPipelineAnalyticsCollector,
                _differentOriginEventActionStringBuilder,
                _unlimitedPayPalWebPayment,
                _unlimitedCardWebPayment)
            {PackTitle = "Animal Pack"};
        }
    }
}

/*
 * Builds the two screens of the super-sale pack install flow from dependencies captured once in
 * the constructor. CreateStartingViewModel makes the sale screen from the pack set model, currency
 * provider, unlimited payments and culture. CreateEnterKeyViewModel makes the key entry screen
 * from the process starter, banned-keys collector, culture and key reactivation service. Both
 * screens receive this factory and the same navigation callback, and both use _commonTitle as
 * their title.
 */
using System;
using System.Windows.Controls;
using Common.Tools;
using Common.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using GAnalytics;
using Monetization.Model.FVC;
using Monetization.Payments;
using Monetization.Services.ReactivateKey;
using VideoConverter.Models.Packs;

namespace VideoConverter.ViewModels.Packs.Install
{
    /// <summary>
    /// Only unlimited payments are held, so the sale screen is given no one-year payment.
    /// </summary>
    public class SuperSalePackInstallViewModelsFactory : IPackInstallViewModelsFactory
    {
        /// <summary>
        /// Passed only to the starting screen, together with _offerCurrencyProvider.
        /// </summary>
        private readonly SuperSalePacksSetModel _superSalePacksSetModel;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly Action<ViewModelBase> _changeViewModel;
        private readonly AnalyticsCollectorBase _salesPipelineAnalyticsCollector;
        private readonly IProcessStarter _processStarter;
        /// <summary>
        /// Passed only to the key entry screen.
        /// </summary>
        private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;
        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;
        private readonly System.Globalization.CultureInfo _cultureInfo;
        private readonly string _commonTitle;
        private readonly IReactivateKeyService _reactivateKeyService;

        /// <summary>
        /// Only stores its arguments and checks none of them.
        /// </summary>
        public SuperSalePackInstallViewModelsFactory(SuperSalePacksSetModel superSalePacksSetModel,
            IOfferCurrencyProvider offerCurrencyProvider,
            ActivationViewModelBase activationViewModel, Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase salesPipelineAnalyticsCollector,
            IProcessStarter processStarter,
            AnalyticsCollectorBase bannedKeysAnalyticsCollector, IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment, System.Globalization.CultureInfo cultureInfo,
            string commonTitle, IReactivateKeyService reactivateKeyService)
        {
            // activationViewModel is exposed through the ActivationViewModel property rather than
            // kept in a private field, and neither screen is given it.
            ActivationViewModel = activationViewModel;
            _superSalePacksSetModel = superSalePacksSetModel;
            _offerCurrencyProvider = offerCurrencyProvider;
            _changeViewModel = changeViewModel;
            _salesPipelineAnalyticsCollector = salesPipelineAnalyticsCollector;
            _processStarter = processStarter;
            _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
            _unlimitedPayPalWebPayment = unlimitedPayPalWebPayment;
            _unlimitedCardWebPayment = unlimitedCardWebPayment;
            _cultureInfo = cultureInfo;
            _commonTitle = commonTitle;
            _reactivateKeyService = reactivateKeyService;
        }

        /// <summary>
        /// Creates a new instance on every call, so no state from an earlier starting screen is
        /// carried over.
        /// </summary>
        public ViewModelBase CreateStartingViewModel()
        {
            return new InstallSuperSalePackStartingViewModel(_superSalePacksSetModel, _offerCurrencyProvider, this,
                _changeViewModel, _salesPipelineAnalyticsCollector, _unlimitedPayPalWebPayment, _unlimitedCardWebPayment, _cultureInfo)
            { PackTitle = _commonTitle };
        }

        /// <summary>
        /// Unlike the sale screen, this one also gets the key reactivation service and the
        /// banned-keys collector.
        /// </summary>
        public ViewModelBase CreateEnterKeyViewModel()
        {
            return new InstallPackEnterKeyViewModel(this, _changeViewModel, _processStarter, _bannedKeysAnalyticsCollector, _cultureInfo, _reactivateKeyService) {PackTitle = _commonTitle};
        }

        public ActivationViewModelBase ActivationViewModel { get; private set; }
    }
}

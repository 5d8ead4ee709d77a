using System;
using System.Globalization;
using Common.Tools;
using GAnalytics;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using global::Monetization.Services.ReactivateKey;

namespace VideoConverter.ViewModels.Packs.Install
{
  /// <summary>
  /// Base of the Gold Pack family's install screens (the two-price generation): one activation view model shared by every
  /// screen, the unlimited payments, and the Gold Pack key screen; each pack's factory supplies its starting screen.
  /// </summary>
  public abstract class GoldPackInstallViewModelsFactory : IPackInstallViewModelsFactory
  {
    private readonly IProcessStarter _processStarter;
    private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;
    private readonly CultureInfo _cultureInfo;
    private readonly IReactivateKeyService _reactivateKeyService;

    protected GoldPackInstallViewModelsFactory(ActivationViewModelBase activationViewModel, Action<ViewModelBase> changeViewModel,
      AnalyticsCollectorBase salesPipelineAnalyticsCollector, string eventSource, IProcessStarter processStarter,
      AnalyticsCollectorBase bannedKeysAnalyticsCollector, IWebPayment unlimitedPayPalWebPayment, IWebPayment unlimitedCardWebPayment,
      CultureInfo cultureInfo, string commonTitle, IReactivateKeyService reactivateKeyService)
    {
      ActivationViewModel = activationViewModel;
      ChangeViewModel = changeViewModel;
      SalesPipelineAnalyticsCollector = salesPipelineAnalyticsCollector;
      EventSource = eventSource;
      _processStarter = processStarter;
      _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
      UnlimitedPayPalWebPayment = unlimitedPayPalWebPayment;
      UnlimitedCardWebPayment = unlimitedCardWebPayment;
      _cultureInfo = cultureInfo;
      CommonTitle = commonTitle;
      _reactivateKeyService = reactivateKeyService;
    }

    public ActivationViewModelBase ActivationViewModel { get; }

    protected Action<ViewModelBase> ChangeViewModel { get; }

    protected AnalyticsCollectorBase SalesPipelineAnalyticsCollector { get; }

    protected string EventSource { get; }

    protected IWebPayment UnlimitedPayPalWebPayment { get; }

    protected IWebPayment UnlimitedCardWebPayment { get; }

    protected string CommonTitle { get; set; }

    public abstract ViewModelBase CreateStartingViewModel();

    public ViewModelBase CreateEnterKeyViewModel()
    {
      return new GoldPackInstallPackEnterKeyViewModel(this, ChangeViewModel, _processStarter, _bannedKeysAnalyticsCollector, _cultureInfo,
        _reactivateKeyService) { PackTitle = CommonTitle };
    }
  }
}

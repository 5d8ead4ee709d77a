/*
 * Builds the screens of the Gold Pack install dialog. Each Create method returns a new view model
 * titled with the shared window title. It passes the factory itself and the view-model switcher,
 * so a screen can ask for the next one. Every screen reaches the one ActivationViewModelBase given
 * to the constructor.
 */
namespace VideoConverter.ViewModels.Packs.Install
{
  using System;
  using Common.Tools;
  using GoldPackActivationViewModels;

  public class GoldPackInstallViewModelsFactory : IPackInstallViewModelsFactory
  {
    /// <summary>
    /// Static, so it is read once for the type and shared by every factory instance and subclass.
    /// </summary>
    protected static string _commonTitle = MiroVia.WndNameInstallGoldPack;
    /// <summary>
    /// The single activation state shared by all screens; the enter-key screen subscribes to its
    /// property changes.
    /// </summary>
    protected readonly ActivationViewModelBase _activationViewModel;
    protected readonly Action<ViewModelBase> _changeViewModel;
    protected readonly GAnalytics.GAnalytics.IGAnalyticsCollector _bannedKeysAnalyticsCollector;
    protected readonly IProcessStarter _processStarter;
    protected readonly GAnalytics.GAnalytics.IGAnalyticsCollector _salesPipelineAnalyticsCollector;
    protected readonly Func<string, string> _differentOriginEventActionStringBuilder;

    public GoldPackInstallViewModelsFactory(ActivationViewModelBase activationViewModel,
                                            Action<ViewModelBase> changeViewModel,
                                            GAnalytics.GAnalytics.IGAnalyticsCollector salesPipelineAnalyticsCollector,
                                            Func<string,string> differentOriginEventActionStringBuilder,
                                            IProcessStarter processStarter,
                                            GAnalytics.GAnalytics.IGAnalyticsCollector bannedKeysAnalyticsCollector)
    {
      _processStarter = processStarter;
      _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
      _activationViewModel = activationViewModel;
      _changeViewModel = changeViewModel;
      _salesPipelineAnalyticsCollector = salesPipelineAnalyticsCollector;
      _differentOriginEventActionStringBuilder = differentOriginEventActionStringBuilder;
    }

    public ActivationViewModelBase ActivationViewModel { get { return _activationViewModel; } }

    /// <summary>
    /// Virtual so that a subclass can supply a different first screen; the enter-key screen's
    /// get-key action lands here.
    /// </summary>
    public virtual ViewModelBase CreateStartingViewModel()
    {
      return new InstallGoldPackStartingViewModel(this, _changeViewModel, _salesPipelineAnalyticsCollector, _differentOriginEventActionStringBuilder)
      {
        Title = _commonTitle
      };
    }

    public ViewModelBase CreateWaitingViewModel()
    {
      return new InstallGoldPackWaitViewModel(this, _changeViewModel)
      {
        Title = _commonTitle
      };
    }

    public ViewModelBase CreateEnterKeyViewModel()
    {
      return new InstallPackEnterKeyViewModel(this, _changeViewModel, _processStarter, _bannedKeysAnalyticsCollector)
      {
        Title = _commonTitle
      };
    }
  }
}

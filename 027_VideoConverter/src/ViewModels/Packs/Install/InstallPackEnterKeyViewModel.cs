/*
 * Runs the screen where a pack key is typed. It watches the shared activation view model. A Key
 * change passes the validation result to the reactivation service, and an IsKeyBlackListed change
 * updates the free-key button and reports a banned key. Its commands close the dialog by accepting
 * the licence, go back to the purchase start or to a legacy wizard, or open the referral page in
 * the user's language.
 */
namespace VideoConverter.ViewModels.Packs.Install
{
  using System;
  using System.Globalization;
  using Common.Tools;
  using System.Windows.Input;
  using Common.Commands;
  using GAnalytics;
  using GAnalytics.Parameters.Events;
  using global::Monetization.Services.ReactivateKey;
  using VideoConverter.ViewModels.Packs.Install.Wizard;

  public class InstallPackEnterKeyViewModel : ViewModelBase
  {
    /// <summary>
    /// {0} receives the two-letter language code; a Japanese culture yields jp and a French one
    /// yields fr.
    /// </summary>
    private const string FreeKeyPageUrlBase = @"http://www.videotools.example/{0}/refer_friend/";
    private readonly IProcessStarter _processStarter;
    private readonly IPackInstallViewModelsFactory _viewModelFactory;
    private readonly ILegacyPackWizard _legacyPackWizard;
    private readonly Action<ViewModelBase> _changeViewModel;
    private readonly AnalyticsCollectorBase _statisticsCollector;
    private readonly CultureInfo _cultureInfo;
    private readonly IReactivateKeyService _reactivateKeyService;
    private ICommand _closeCommand;
    private ICommand _getKeyCommand;
    private ICommand _getFreeKeyCommand;
    private bool _getFreeKeyVisibility;
    /// <summary>
    /// Starts false and this class never assigns it, so the free-key button stays hidden unless a
    /// subclass sets it.
    /// </summary>
    protected bool _referralSystemIsEnabled;

    /// <summary>
    /// Chains with a null wizard and then stores the switcher, so GetKey takes the switcher path.
    /// The other constructor leaves the switcher null and relies on the wizard.
    /// </summary>
    public InstallPackEnterKeyViewModel(IPackInstallViewModelsFactory viewModelFactory, Action<ViewModelBase> changeViewModel, IProcessStarter processStarter,
      AnalyticsCollectorBase statisticsCollector, CultureInfo cultureInfo, IReactivateKeyService reactivateKeyService)
      : this(viewModelFactory, (ILegacyPackWizard)null, processStarter, statisticsCollector, cultureInfo, reactivateKeyService)
    {
      _changeViewModel = changeViewModel;
    }

    public InstallPackEnterKeyViewModel(IPackInstallViewModelsFactory viewModelFactory, ILegacyPackWizard legacyPackWizard, IProcessStarter processStarter,
      AnalyticsCollectorBase statisticsCollector, CultureInfo cultureInfo, IReactivateKeyService reactivateKeyService)
    {
      _processStarter = processStarter;
      _viewModelFactory = viewModelFactory;
      _legacyPackWizard = legacyPackWizard;
      _statisticsCollector = statisticsCollector;
      _cultureInfo = cultureInfo;
      _reactivateKeyService = reactivateKeyService;
      // Subscribing here means key edits made on the shared activation view model reach this
      // screen while it exists.
      _viewModelFactory.ActivationViewModel.PropertyChanged += ActivationViewModelOnPropertyChanged;
    }

    private void ActivationViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
    {
      if (propertyChangedEventArgs.PropertyName == "Key")
      {
        _reactivateKeyService.HandleKeyValidationResult(ActivationViewModel.KeyValidationResult);
      }
      // The base Key setter raises IsKeyBlackListed only when the flag flips, and before it raises
      // Key, so both handlers read the new result.
      if (propertyChangedEventArgs.PropertyName == "IsKeyBlackListed")
      {
        UpdateGetFreeKeyVisibility();
        SendBannedKeyEnteredEvent();
      }
    }

    private void UpdateGetFreeKeyVisibility()
    {
      GetFreeKeyVisibility = _referralSystemIsEnabled && ActivationViewModel.KeyValidationResult.IsKeyBlackListed;
    }

    private void SendBannedKeyEnteredEvent()
    {
      if (ActivationViewModel.KeyValidationResult.IsKeyBlackListed)
      {
        _statisticsCollector.Send(new EventHit("FVC PacksBans", "Banned Key Entered", ActivationViewModel.KeyValidationResult.Key));
      }
    }

    private void SendGetFreeKeyButtonPressedEvent()
    {
      _statisticsCollector.Send(new EventHit("FVC PacksBans", "Get Free Key Button Pressed", ActivationViewModel.KeyValidationResult.Key));
    }

    #region Properties

    public string PackTitle { get; set; }

    public bool GetFreeKeyVisibility
    {
      get { return _getFreeKeyVisibility; }
      set
      {
        if (_getFreeKeyVisibility == value) return;
        _getFreeKeyVisibility = value;
        OnPropertyChanged("GetFreeKeyVisibility");
      }
    }

    public GoldPackActivationViewModels.ActivationViewModelBase ActivationViewModel { get { return _viewModelFactory.ActivationViewModel; } }

    public ICommand CloseCommand
    {
      // Each command is created on first access and then reused.
      get { return _closeCommand ?? (_closeCommand = new DelegateCommand(Close)); }
    }

    public ICommand GetKeyCommand
    {
      get { return _getKeyCommand ?? (_getKeyCommand = new DelegateCommand(GetKey)); }
    }

    public ICommand GetFreeKeyCommand
    {
      get { return _getFreeKeyCommand ?? (_getFreeKeyCommand = new DelegateCommand(GetFreeKeyCommandExecute)); }
    }

    private void GetFreeKeyCommandExecute()
    {
      SendGetFreeKeyButtonPressedEvent();
      try
      {
        var locale = _cultureInfo.TwoLetterISOLanguageName;
        locale = ((locale == "ja") ? "jp" : locale);
        _processStarter.StartProcess(string.Format(FreeKeyPageUrlBase, locale));
      }
      catch (Exception e)
      {
        // A failure to open the page is only written to the console.
        Console.WriteLine(e);
      }
    }

    #endregion

    #region Methods

    private void GetKey()
    {
      if (_legacyPackWizard != null)
      {
        _legacyPackWizard.HandleGetKeyPressed();
      }
      else
      {
        _changeViewModel(_viewModelFactory.CreateStartingViewModel());
      }
    }

    private void Close()
    {
      // Installs the key if it validated, and raises ActivationCompleted either way.
      _viewModelFactory.ActivationViewModel.AcceptLicence();
    }

    #endregion
  }
}

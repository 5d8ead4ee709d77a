namespace VideoConverter.ViewModels.Packs.Install
{
  using System;
  using Common.Statistics;
  using Common.Tools;
  using ConverterCommon.Models;
  using System.Windows.Input;
  using Common.Commands;
  using GAnalytics.Parameters.Events;

  /// <summary>
  /// Key entry screen. It uses the shared activation view model, offers a free key for blacklisted
  /// keys and completes activation on close.
  /// </summary>
  public class InstallPackEnterKeyViewModel : ViewModelBase
  {
    private const string FreeKeyPageUrlBase = @"http://www.videotools.example/{0}/refer_friend/";
    private readonly IProcessStarter _processStarter;
    private readonly IPackInstallViewModelsFactory _viewModelFactory;
    private readonly Action<ViewModelBase> _changeViewModel;
    private readonly GAnalytics.GAnalytics.IGAnalyticsCollector _statisticsCollector;
    private ICommand _closeCommand;
    private ICommand _getKeyCommand;
    private ICommand _getFreeKeyCommand;
    private bool _getFreeKeyVisibility;

    public InstallPackEnterKeyViewModel(IPackInstallViewModelsFactory viewModelFactory, Action<ViewModelBase> changeViewModel, IProcessStarter processStarter, GAnalytics.GAnalytics.IGAnalyticsCollector statisticsCollector)
    {
      _processStarter = processStarter;
      _viewModelFactory = viewModelFactory;
      _changeViewModel = changeViewModel;
      _statisticsCollector = statisticsCollector;
      // The handler is not detached here, so each screen built from the factory stays attached to
      // the shared activation view model.
      _viewModelFactory.ActivationViewModel.PropertyChanged += ActivationViewModelOnPropertyChanged;
    }

    private void ActivationViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
    {
      // Reacts only when blacklist status changes. A second blacklisted key right after another
      // sends no new event, because the setter skips equal values.
      if (propertyChangedEventArgs.PropertyName == "IsKeyBlackListed")
      {
        UpdateGetFreeKeyVisibility();
        SendBannedKeyEnteredEvent();
      }
    }

    private void UpdateGetFreeKeyVisibility()
    {
      // Reads the stored result, which the Key setter assigns before raising IsKeyBlackListed.
      GetFreeKeyVisibility = ActivationViewModel.KeyValidationResult.IsKeyBlackListed;
    }

    private void SendBannedKeyEnteredEvent()
    {
      if (ActivationViewModel.KeyValidationResult.IsKeyBlackListed)
      {
        // The entered key goes as the event label.
        _statisticsCollector.Send(new EventHit("FVC PacksBans", "Banned Key Entered", ActivationViewModel.KeyValidationResult.Key));
      }
    }

    private void SendGetFreeKeyButtonPressedEvent()
    {
      _statisticsCollector.Send(new EventHit("FVC PacksBans", "Get Free Key Button Pressed", ActivationViewModel.KeyValidationResult.Key));
    }

    #region Properties

    public string Title { get; set; }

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
      // Commands are created once on first access and then reused.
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
        var locale = Options.Instance.CultureInfo.TwoLetterISOLanguageName;
        // "ja" becomes "jp" in the page path. Other languages use their two-letter code, for
        // example "de".
        locale = ((locale == "ja") ? "jp" : locale);
        _processStarter.StartProcess(string.Format(FreeKeyPageUrlBase, locale));
      }
      catch (Exception e)
      {
        // A failure to open the page is only written to the console, after the press event has
        // already been sent.
        Console.WriteLine(e);
      }
    }

    #endregion

    #region Methods

    private void GetKey()
    {
      _changeViewModel(_viewModelFactory.CreateStartingViewModel());
    }

    private void Close()
    {
      // Closing always accepts: a valid key is installed, and ActivationCompleted fires either
      // way.
      _viewModelFactory.ActivationViewModel.AcceptLicence();
    }

    #endregion
  }
}

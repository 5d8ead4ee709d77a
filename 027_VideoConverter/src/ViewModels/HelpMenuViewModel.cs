/*
 * Backs the help menu: lazily created commands open the format and site lists, the changelog link
 * and the about box, start the pack install flows, and throw a test crash. The gold, subtitles and
 * super speed flags and the remove-branding and mega pack visibility come from
 * UpdatePackActivationInfo. It runs in the constructor, whenever the mediator sends
 * ActivationStatusChanged, and through RefreshStateOnLicenseUpdated. The mega pack activation flag
 * instead follows the registry pack's Activated event. How-to categories load on a thread-pool
 * task started by the constructor, so HowToCategories is null until that task assigns it;
 * IsHowToLoaded and HowToMenuItemsLoaded tell consumers when it is ready.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Common;
using Common.HowToDeserializer;
using Common.Models;
using Common.Models.Packs;
using Common.Tools;
using Common.Tools.License;
using Common.Tools.LicenseValidation;
using Common.Tools.Monetization;
using Common.Tools.Web;
using Common.ViewModels;
using ConverterCommon.Models;
using ConverterCommon.Tools.Mediator;
using ElnoRia;
using GAnalytics.Common;
using Monetization.Packs;
using Monetization.Payments;
using Monetization.Services;
using Monetization.Wizards.Mega;
using NLog;
using VideoConverter.Commands;
using VideoConverter.Models;
using VideoConverter.Tools.LicenseManagers;
using VideoConverter.ViewModels.HowToMenu;

namespace VideoConverter.ViewModels
{
    public partial class HelpMenuViewModel : ViewModelBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IMainModel _mainModel;
        private readonly IOptions _options;
        private readonly AnalyticsCollectorsProvider _analyticsCollectorsProvider;
        private readonly IKeyActivatedPresenterFactory _keyActivatedPresenterFactory;
        private readonly IPackFactoriesProvider _packFactoriesProvider;
        private readonly ILicenseManagers _licenseManagers;
        private readonly IPaymentParametersBuilder _paymentParametersBuilder;
        private readonly IPackRegistry _packRegistry;
        private readonly IMegaPackSellingWizardFactory _megaPackSellingWizardFactory;
        private readonly IHowToDeserializer _howToDeserializer;
        private ICommand _showFormatsCommand;
        private ICommand _showSitesCommand;
        private ICommand _openHistoryLinkCommand;
        private ICommand _installRemoveBrandingFeatureCommand;
        private ICommand _installGoldPackCommand;
        private ICommand _installSubtitlesPackCommand;
        private ICommand _installMegaPackCommand; 
        private ICommand _installSuperSpeedPackCommand;
        private ICommand _aboutCommand;
        private ICommand _crashCommand;
        private bool _isGoldPackActivated;
        private bool _isSubtitlesPackActivated;
        private bool _isSuperSpeedPackActivated;
        private bool _isRemoveBrandingVisibleInHelpMenu;
        private bool _isMegaPackVisibleInHelpMenu;
        private bool _isMegaPackActivated;
        private Visibility _isHowToVisible;


        /// <summary>
        /// isBusiness is the only plain value passed in; UpdatePackActivationInfo reads it to hide
        /// the remove-branding and mega pack entries, so it is stored before the first refresh
        /// runs.
        /// </summary>
        public HelpMenuViewModel(IMainModel mainModel, AnalyticsCollectorsProvider analyticsCollectorsProvider, IKeyActivatedPresenterFactory keyActivatedPresenterFactory, IOptions options, IPackFactoriesProvider packFactoriesProvider, ILicenseManagers licenseManagers, bool isBusiness, IPaymentParametersBuilder paymentParametersBuilder, IPackRegistry packRegistry, IMegaPackSellingWizardFactory megaPackSellingWizardFactory, IHowToDeserializer howToDeserializer)
        {
            _mainModel = mainModel;
            _analyticsCollectorsProvider = analyticsCollectorsProvider;
            _keyActivatedPresenterFactory = keyActivatedPresenterFactory;
            _options = options;
            _packFactoriesProvider = packFactoriesProvider;
            _licenseManagers = licenseManagers;
            IsBusiness = isBusiness;
            _paymentParametersBuilder = paymentParametersBuilder;
            _packRegistry = packRegistry;
            _megaPackSellingWizardFactory = megaPackSellingWizardFactory;
            _howToDeserializer = howToDeserializer;
            // Set before the how-to task starts, so the menu stays hidden until InitHowTo finds at
            // least one category and switches it to Visible.
            IsHowToVisible = Visibility.Collapsed;
            // InitHowTo runs concurrently with the rest of this constructor, and with anything
            // done after it returns. Its property notification and the HowToMenuItemsLoaded event
            // are raised on that worker thread, not on the UI thread.
            Task.Factory.StartNew(InitHowTo);
            UpdatePackActivationInfo();
            // The value is read once here; from then on the Activated handler below keeps it
            // current. The lambda captures this view model, so the registry's pack keeps it
            // referenced for as long as the subscription lasts.
            IsMegaPackActivated = _packRegistry.GetPack<MegaPack>().IsInstalled;
            _packRegistry.GetPack<MegaPack>().Activated += pack => IsMegaPackActivated = pack.IsInstalled;

            // The mediator calls UpdatePackActivationInfo through its optional object parameter;
            // the value it receives is ignored.
            Mediator.Instance.Register(UpdatePackActivationInfo, ViewModelMessage.ActivationStatusChanged);
        }

        /// <summary>
        /// Null until InitHowTo assigns it on the background task; read it only after IsHowToLoaded
        /// is true or HowToMenuItemsLoaded has fired.
        /// </summary>
        public ObservableCollection<HowToCategoryMenuItemViewModel> HowToCategories { get; set; }

        /// <summary>
        /// Raised once, from the background task, after the categories are filled and IsHowToLoaded
        /// is set to true.
        /// </summary>
        public event Action<HelpMenuViewModel> HowToMenuItemsLoaded;


        public Visibility IsHowToVisible
        {
            get { return _isHowToVisible; }
            set
            {
                _isHowToVisible = value;
                OnPropertyChanged("IsHowToVisible");
            }
        }

        /// <summary>
        /// Set by InitHowTo without a change notification, so bindings do not see it flip; poll it,
        /// or use HowToMenuItemsLoaded.
        /// </summary>
        public bool IsHowToLoaded { get; set; }

        /// <summary>
        /// Each command is created on first access and cached in its field, so every read returns
        /// the same instance.
        /// </summary>
        public ICommand ShowFormatsCommand
        {
            get { return _showFormatsCommand ?? (_showFormatsCommand = new DelegateCommand(ShowFormats)); }
        }

        public ICommand ShowSitesCommand
        {
            get { return _showSitesCommand ?? (_showSitesCommand = new DelegateCommand(ShowSites)); }
        }

        public ICommand OpenHistoryLinkCommand
        {
            get { return _openHistoryLinkCommand ?? (_openHistoryLinkCommand = new DelegateCommand(OpenHistoryLink)); }
        }

        public ICommand InstallRemoveBrandingFeatureCommand
        {
            get
            {
                return _installRemoveBrandingFeatureCommand ?? (_installRemoveBrandingFeatureCommand = new DelegateCommand(InstallRemoveBrandingFeature));
            }
        }

        public ICommand InstallGoldPackCommand
        {
            get { return _installGoldPackCommand ?? (_installGoldPackCommand = new DelegateCommand(InstallGoldPack)); }
        }

        public ICommand InstallSubtitlesPackCommand
        {
            get
            {
                return _installSubtitlesPackCommand ?? (_installSubtitlesPackCommand = new DelegateCommand(InstallSubtitlesPack));
            }
        }

        public ICommand InstallSuperSpeedPackCommand
        {
            get
            {
                return _installSuperSpeedPackCommand ?? (_installSuperSpeedPackCommand = new DelegateCommand(InstallSuperSpeedPack));
            }
        }

        public ICommand InstallMegaPackCommand
        {
            get
            {
                return _installMegaPackCommand ?? (_installMegaPackCommand = new DelegateCommand(InstallMegaPack));
            }
        }

        public ICommand AboutCommand
        {
            get { return _aboutCommand ?? (_aboutCommand = new DelegateCommand(ShowAbout)); }
        }

        public ICommand CrashCommand
        {
            get { return _crashCommand ?? (_crashCommand = new DelegateCommand(CrashApplication)); }
        }

        public bool IsBusiness { get; }

        public bool IsGoldPackActivated
        {
            get { return _isGoldPackActivated; }
            set
            {
                _isGoldPackActivated = value;
                OnPropertyChanged("IsGoldPackActivated");
            }
        }

        public bool IsSubtitlesPackActivated
        {
            get { return _isSubtitlesPackActivated; }
            set
            {
                _isSubtitlesPackActivated = value;
                OnPropertyChanged("IsSubtitlesPackActivated");
            }
        }

        public bool IsSuperSpeedPackActivated
        {
            get { return _isSuperSpeedPackActivated; }
            set
            {
                _isSuperSpeedPackActivated = value;
                OnPropertyChanged("IsSuperSpeedPackActivated");
            }
        }

        public bool IsMegaPackActivated
        {
            get { return _isMegaPackActivated; }
            set
            {
                _isMegaPackActivated = value;
                OnPropertyChanged("IsMegaPackActivated");
            }
        }

        public bool IsRemoveBrandingVisibleInHelpMenu
        {
            get { return _isRemoveBrandingVisibleInHelpMenu; }
            set
            {
                _isRemoveBrandingVisibleInHelpMenu = value;
                OnPropertyChanged("IsRemoveBrandingVisibleInHelpMenu");
            }
        }

        public bool IsMegaPackVisibleInHelpMenu
        {
            get { return _isMegaPackVisibleInHelpMenu; }
            set
            {
                _isMegaPackVisibleInHelpMenu = value;
                OnPropertyChanged("IsMegaPackVisibleInHelpMenu");
            }
        }

        /// <summary>
        /// Evaluated on every read and never announced through a property change, so a toggle
        /// change shows only when the view reads the property again.
        /// </summary>
        public bool IsCrashVisible => Toggling.IncompleteFeatures.IsEnabled<Toggling.CrashFeature>();

        private void ShowFormats()
        {
            FormSupportedFormats.Show();
        }

        private static void ShowSites()
        {
            FormSupportedSites.ShowNoPorn();
        }

        private void OpenHistoryLink()
        {
            // The changelog URL from the update information wins when it exists; otherwise the one
            // from the application settings is used. A null, empty or whitespace link makes the
            // method do nothing.
            string changeLogLink = AppUpdater.UpdateInformation == null ? ApplicationSettings.Instance.ChangelogURL : AppUpdater.UpdateInformation.ChangelogURL;
            if (string.IsNullOrWhiteSpace(changeLogLink))
                return;
            // The Uri constructor throws on a malformed string, and opening the URL can fail too;
            // both cases are only logged as a warning, so a click on the menu item never
            // propagates an exception.
            try
            {
                new UrlOpener().OpenUrl(new Uri(changeLogLink));
            }
            catch (Exception ex)
            {
                Logger.WarnException("Cannot open version history site page", ex);
            }
        }



        private void InstallRemoveBrandingFeature()
        {
            // The click is recorded before the presenter is built, so the event is sent whichever
            // branch the presenter takes.
            _analyticsCollectorsProvider.RemoveBrandingAnalyticsCollectorProvider.GetInstance()
                .Send(ApplicationEvents.FVC_RemoveBrandingFromHelpClicked);

            // The presenter gets the remove-branding title, the stored key, the
            // RemoveBrandingActivated check as its condition, and an alternative action. That
            // action installs the remove-branding pack tagged "; From menu" and passes a UrlOpener
            // for install failures. ShowIfNeeded decides which branch runs.
            _keyActivatedPresenterFactory.Create()
                .WithTitle(MiroVia.TitleActivatedKeyWindowRemoveBranding)
                .WithKey(_options.RemoveBrandingLicenseKey)
                .WithCondition(() => _options.RemoveBrandingActivated)
                .WithAlternativeAction( () => _packFactoriesProvider.RemoveBrandingPackFactory.CreatePack().
                    WithInstallFailedUrlOpenerHandler(new UrlOpener()).
                    Install("; From menu"))
                .ShowIfNeeded();
        }

        private void InstallSubtitlesPack()
        { 
            _mainModel.InstallSubtitlePack();
        }

        private void InstallSuperSpeedPack()
        {
            _mainModel.InstallSuperSpeedPack();
        }

        private void InstallMegaPack()
        {

            // The analytics event is sent with the source label "help" before the wizard is
            // created.
            _analyticsCollectorsProvider.MegaPackAnalyticsCollectorProvider.GetInstance().Send(
                    ApplicationEvents.MegaPackClickFromHelpPanel, "help");

            IMegaPackSellingWizard megaPackSellingWizard = _megaPackSellingWizardFactory.CreateInstance(MegaPackPurchaseFormSource.HelpMenu);

            // Installation state is read at click time: Start shows an installed mega pack's key
            // instead of the purchase flow.
            megaPackSellingWizard.Start();

        }


        /// <summary>
        /// EnsureLicenseIsValid is called for each of the three license managers on every refresh.
        /// Each setter raises PropertyChanged even when the value is unchanged.
        /// </summary>
        private void UpdatePackActivationInfo(object obj = null)
        {
            IsGoldPackActivated = _licenseManagers.GoldPackLicenseManager.EnsureLicenseIsValid();
            IsSubtitlesPackActivated = _licenseManagers.SubtitlePackLicenseManager.EnsureLicenseIsValid();
            IsSuperSpeedPackActivated = _licenseManagers.SuperSpeedPackLicenseManager.EnsureLicenseIsValid();

            // Remove branding is hidden only when the stored license key passes the gold pack
            // validator and the gold pack is activated. For example, a valid activated gold key
            // gives false. A key that fails the validator gives true, whatever IsGoldPackActivated
            // says.
            if (ValidatorsFactory.CreateGoldPackKeyValidator().Check(_options.LicenseKey))
                IsRemoveBrandingVisibleInHelpMenu = !IsGoldPackActivated;
            else
                IsRemoveBrandingVisibleInHelpMenu = true;

            // Business builds hide both entries regardless of the license result above, because
            // this AND is applied last.
            IsRemoveBrandingVisibleInHelpMenu &= !IsBusiness;
            IsMegaPackVisibleInHelpMenu = !IsBusiness;
        }

        private void InstallGoldPack()
        { 
            _mainModel.InstallGoldPack("From menu");
        }

     
        private void InitHowTo()
        {
            HowToCategories = new ObservableCollection<HowToCategoryMenuItemViewModel>();
            // The resource folder is the MiroVia\Resources subfolder of the directory that holds
            // the executing assembly.
            string resourceFolder = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"MiroVia\Resources");
            foreach (var howToCategory in _howToDeserializer.GetCategories(DravotoAboutProgram.MiroVia, resourceFolder))
            {
                HowToCategories.Add(new HowToCategoryMenuItemViewModel(howToCategory, new UrlOpener()));
            }
            // With no categories returned, the how-to menu stays collapsed.
            IsHowToVisible = HowToCategories.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            // The flag is set before the event is raised, so handlers already see IsHowToLoaded as
            // true.
            IsHowToLoaded = true;
            HowToMenuItemsLoaded?.Invoke(this);
        }

        private static void ShowAbout()
        {
            DravotoAbout.Show(DravotoAboutProgram.MiroVia, Assembly.GetExecutingAssembly());
        }

	    /// <summary>
	    /// Throws on purpose so the crash path can be exercised; IsCrashVisible exposes the feature
	    /// toggle that governs this entry.
	    /// </summary>
	    private void CrashApplication()
	    {
		    throw new ApplicationException("Test Exception");
	    }

        /// <summary>
        /// Public entry point for the same refresh the mediator message triggers, for callers that
        /// learn of a license change directly.
        /// </summary>
        public void RefreshStateOnLicenseUpdated()
        {
            UpdatePackActivationInfo();
        }
	}
}

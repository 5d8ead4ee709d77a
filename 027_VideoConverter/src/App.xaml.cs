using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using Analytics.Events.FVC;
using Common.Services;
using GAnalytics.GAnalytics;
using Common.Tools;
using Common.Tools.LicenseValidation;
using Common.HowToDeserializer;
using Feedback.ViewModels;
using Feedback.Views;
using VideoConverter.Models;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.ProgressViewModels;
using VideoConverter.ViewModels.SettingsViewModels;
using VideoConverter.ViewModels.TrackViewModels;
using VideoConverter.Views;
using VideoConverter.Views.Popups;
using VideoConverter.Views.Packs.Install;

namespace VideoConverter
{
    /// <summary>
    /// The program's start: creates the services and shows the main window.
    /// </summary>
    public partial class App : Application
    {
        public static TraceSwitch ATraceSwitch = new TraceSwitch("ATraceSwitch", "The converter's trace level");

        private AppServices _services;
        private Navigator _navigator;

        /// <summary>
        /// Lets the dispatcher run what is queued, so the window stays painted during a long step on the UI thread.
        /// </summary>
        public static void DoEvents()
        {
            DoEvents(null);
        }

        public static void DoEvents(object state)
        {
            ConverterCommon.Models.ConverterBase.DoEvents();
        }

        private void OnStartup(object sender, StartupEventArgs e)
        {
            _services = new AppServices(new Regedit(AppServices.RegistryPath));
            TrackerApplication.Init(_services.Analytics);
            _services.Analytics.HandleEvent(new FvcOpenedEvent());
            _navigator = new Navigator();
            _navigator.Register<CellPhonePropertiesViewModel>(() => new CellPhonePropertiesView());
            _navigator.Register<HTML5SettingsViewModel>(() => new HTML5SettingsView());
            _navigator.Register<ChooseFormatPropertiesViewModel>(() => new MP4PropertiesView());
            _navigator.Register<BDPropertiesViewModel>(() => new BDPropertiesView());
            _navigator.Register<ConversionSuperSpeedPackProgressViewModel>(() => new ConversionProgressView());
            _navigator.Register<LoginOnStartViewModel>(() => new LoginView());
            _navigator.Register<FeedbackViewModel>(() => new FeedbackView());
            _navigator.Register<global::Monetization.ViewModels.IPackStateViewModel>(() => new global::Monetization.Views.InstallPackWideMainView());
            ValidatorsFactory.GoldPackLicenseChecker = _services.CreateLicenseChecker("GoldPack");
            ValidatorsFactory.SuperSalePackLicenseChecker = _services.CreateLicenseChecker("SuperSalePack");
            _services.CreateSellingWizards(_navigator, new global::Monetization.Packs.AsyncExecutor());

            var updatePage = new UpdatePageViewModel(_services.Options, _services.Regedit, _services.BusinessLicenseManager.EnsureLicenseIsValid(),
                _services.ApplicationSettings, new GAnalyticsCollector(GATrackingBuckets.RealUpdateTrackingID, _services.ApplicationSettings.UserID.ToString()), null);
            _services.CreatePacks(new InstallPackMainViewFactory(new InstallPackMainViewWindowFactory()));
            var mainViewModel = _services.CreateMainViewModel(_navigator, _services.CreateMainWindowPages(updatePage));
            var mainView = new MainView { DataContext = mainViewModel };
            mainViewModel.HelpMenu = new HelpMenuViewModel(mainViewModel, _services.AnalyticsCollectorsProvider, new ActivatedKeyWindowPresenterFactory(mainView),
                _services.Options, _services.PackFactoriesProvider, _services.LicenseManagers, _services.BusinessLicenseManager.EnsureLicenseIsValid(),
                _services.PaymentParametersBuilder, _services.PackRegistry, _services.MegaPackSellingWizardFactory, new HowToDeserializer());
            // after the Help menu's first licence reads, so the start checks the banner once
            mainViewModel.UpdatePage.UpdateAdvertising += async (s, a) => await mainViewModel.CheckForUpdateAsync();
            MainWindow = mainView;
            // at the session's end: feedback once per version, after a conversion started in this session
            mainView.Closing += (s, a) =>
            {
                if (_services.FeedbackDisplayCondition.IsNeedToShow())
                    _navigator.NavigateTo(_services.CreateFeedback(_navigator));
            };
            mainView.Show();
            ConverterCommon.Models.Manager.ProcessManagerBase.HasTaskbarButton = true;
            if (_services.TakeGift(e.Args, new Regedit(AppServices.GiftExperimentRegistryPath)))
                new GiftPopup { Owner = mainView }.Show();
            if (WorkingProject.HasTerminatedProject)
                WorkingProject.LoadProject();
            mainViewModel.CheckForUpdateAsync();
        }

        private void OnExit(object sender, ExitEventArgs e)
        {
            _services?.Shutdown();
        }
    }
}

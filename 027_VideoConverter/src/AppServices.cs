using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Reflection;
using Analytics;
using Analytics.AnalyticsProperties;
using Analytics.Google;
using Analytics.RealtimeDiagnostics;
using Analytics.UserBehaviour;
using Common;
using Common.DravotoDialogs;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using VideoConverter.Models;
using VideoConverter.Tools.LicenseManagers;
using VideoConverter.ViewModels;

namespace VideoConverter
{
    /// <summary>
    /// The program's services that need no window, created once at start and joined; App adds the navigator and shows the main window.
    /// </summary>
    public class AppServices
    {
        public const string RegistryPath = @"Software\Dravoto\DravotoVideoConverter";
        private const string ApplicationName = "DravotoVideoConverter";
        private const string ApplicationShortName = "FVC";

        private readonly GoogleAnalyticsSender _googleAnalyticsSender;

        public AppServices(IRegedit regedit)
        {
            Regedit = regedit;
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            ApplicationSettings = new ApplicationSettings(regedit)
            {
                CurrentApplication = ApplicationName,
                CurrentApplicationShortName = ApplicationShortName,
                Version = version,
                TargetedVersion = version
            };
            Options = new Options(regedit);
            SettingsBase.Regedit = regedit;
            EnvironmentProvider = new EnvironmentProvider(regedit);

            var httpClient = new HttpClient();
            var userId = ApplicationSettings.UserID.ToString();
            var sessionId = ApplicationSettings.SessionId.ToString();
            var country = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            _googleAnalyticsSender = new GoogleAnalyticsSender(httpClient, userId);
            Analytics = new Analytics.Analytics(!ApplicationSettings.IsStatisticsInstalled, new IAnalyticsSender[]
            {
                _googleAnalyticsSender,
                new UserBehaviourAnalyticsSender(httpClient, userId, sessionId, country),
                new RealtimeDiagnosticsSender(httpClient, country, EnvironmentProvider, ApplicationName, version, new YoutubeIssues()),
                new RealtimeEventsSender(httpClient, country, userId, EnvironmentProvider)
            }, new ElapsedTimer());

            DialogShower = new DravotoDialogShower();
            BusinessLicenseManager = new BusinessLicenseManager(Options, CreateLicenseChecker("Business"));
            LicenseManagers = new LicenseManagerCollection(
                new GoldPackLicenseManager(Options, CreateLicenseChecker("GoldPack")),
                new RemoveBrandingLicenseManager(Options, CreateLicenseChecker("RemoveBranding")),
                new SubtitlePackLicenseManager(Options, CreateLicenseChecker("SubtitlesPack")),
                new SuperSalePackLicenseManager(Options, CreateLicenseChecker("SuperSalePack")),
                new SuperSpeedPackLicenseManager(Options, CreateLicenseChecker("SuperSpeedPack")),
                new WebPackLicenseManager(Options, CreateLicenseChecker("WebPack")));
        }

        public IRegedit Regedit { get; }
        public ApplicationSettings ApplicationSettings { get; }
        public Options Options { get; }
        public IEnvironmentProvider EnvironmentProvider { get; }
        public IAnalytics Analytics { get; }
        public IDravotoDialogShower DialogShower { get; }
        public BusinessLicenseManager BusinessLicenseManager { get; }
        public ILicenseManagers LicenseManagers { get; }

        /// <summary>
        /// The settings of each output, read from the program's key; Apple's (FormatMP4Settings) also holds MP3's preset.
        /// </summary>
        public static Dictionary<string, SettingsBase> CreateSettingsList()
        {
            var settingsList = new Dictionary<string, SettingsBase>
            {
                { "DVD", new DVDSettings() },
                { "BD", new BDSettings() },
                { "Apple", new FormatMP4Settings() },
                { "HTML5", new HTML5Settings("HTML5") },
                { "Youtube", new Models.ConvertSettings.YouTubeSettings() }
            };
            foreach (var format in MainViewModel.FormatNames)
            {
                if (!settingsList.ContainsKey(format))
                {
                    settingsList.Add(format, new FormatSettings(format));
                }
            }
            return settingsList;
        }

        /// <summary>
        /// The licence server's checker for one product, on the server the environment names.
        /// </summary>
        public ILicenseChecker CreateLicenseChecker(string productId)
        {
            return new LicenseChecker(productId, new WebClient(), new SoftwareHashCalculator(), EnvironmentProvider);
        }

        /// <summary>
        /// Sends what the analytics still hold; called once when the program ends.
        /// </summary>
        public void Shutdown()
        {
            _googleAnalyticsSender.HandleApplicationShutdown();
            GAnalytics.GAnalytics.GAnalyticsWaiter.Instance.WaitWorkCompleted();
        }
    }
}

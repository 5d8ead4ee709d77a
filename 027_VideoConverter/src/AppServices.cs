using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using Analytics;
using Analytics.Amplitude;
using Analytics.AnalyticsProperties;
using Analytics.Dravoto;
using Analytics.Funnels;
using Analytics.Google;
using Analytics.Media;
using Analytics.RealtimeDiagnostics;
using Analytics.UserBehaviour;
using Common;
using Common.DravotoDialogs;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using Common.Monetization;
using Common.Experiments.Tools;
using Common.Services;
using Common.Tools.Web;
using Feedback;
using Feedback.Models;
using Feedback.Services;
using Feedback.ViewModels;
using GAnalytics.Common;
using GAnalytics.GAnalytics;
using IExecutor = Monetization.Packs.IExecutor;
using MegaPack = Monetization.Packs.MegaPack;
using Monetization.Payments;
using Monetization.Payments.DefaultPaymentUriProviders;
using Monetization.Services;
using Monetization.Services.AnalyticsSenders;
using Monetization.Services.KeyAutoActivation;
using Monetization.Services.ReactivateKey;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.TextProviders.PackInstalled;
using Monetization.Wizards;
using Monetization.Wizards.Mega;
using VideoConverter.Features;
using VideoConverter.Services;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ExperimentsServer;
using SplitTesting;
using SplitTesting.Tests;
using Toggling;
using Toggling.Experiments;
using VideoConverter.Models;
using VideoConverter.Models.DownloadURL;
using ConverterCommon.Services.Watermark;
using VideoConverter.ViewModels.TrackViewModels;
using VideoConverter.Models.Packs;
using VideoConverter.Monetization;
using VideoConverter.Services.LicenseKeySetters;
using VideoConverter.Tools;
using VideoConverter.Tools.Experiments;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.Tools.LicenseManagers;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.Packs.Install.Wizard;
using VideoConverter.ViewModels.Packs.Advertising;
using Common.Advertising.Pages.ViewModel;
using Common.Advertising.ViewModel;
using VideoConverter.Views;
using NLog;

namespace VideoConverter
{
    /// <summary>
    /// The program's services that need no window, created once at start and joined; App adds the navigator and shows the main window.
    /// </summary>
    public class AppServices
    {
        public const string RegistryPath = @"Software\Dravoto\DravotoVideoConverter";

        /// <summary>
        /// Where the product updater reads the converter's gift experiment.
        /// </summary>
        public const string GiftExperimentRegistryPath = RegistryPath + @"\Content";

        /// <summary>
        /// How many times a pack's banner on the main window is shown (the older pages' own cap).
        /// </summary>
        private const int MaxShowCountForPacks = 2;

        private const string ApplicationName = "DravotoVideoConverter";
        private const string ApplicationShortName = "FVC";

        // Placeholders: the vendor's PayPal product ids and FastSpring product names of the packs are not in the tree.
        private const string GoldPackOneYearPayPalId = "<PAYPAL_PRODUCT_ID_GOLD_PACK_ONE_YEAR>";
        private const string GoldPackOneYearFastSpringName = "<FASTSPRING_PRODUCT_GOLD_PACK_ONE_YEAR>";
        private const string GoldPackUnlimitedPayPalId = "<PAYPAL_PRODUCT_ID_GOLD_PACK_UNLIMITED>";
        private const string GoldPackUnlimitedFastSpringName = "<FASTSPRING_PRODUCT_GOLD_PACK_UNLIMITED>";
        private const string SubtitlesPackOneYearPayPalId = "<PAYPAL_PRODUCT_ID_SUBTITLES_PACK_ONE_YEAR>";
        private const string SubtitlesPackOneYearFastSpringName = "<FASTSPRING_PRODUCT_SUBTITLES_PACK_ONE_YEAR>";
        private const string SubtitlesPackUnlimitedPayPalId = "<PAYPAL_PRODUCT_ID_SUBTITLES_PACK_UNLIMITED>";
        private const string SubtitlesPackUnlimitedFastSpringName = "<FASTSPRING_PRODUCT_SUBTITLES_PACK_UNLIMITED>";
        private const string SuperSpeedPackOneYearPayPalId = "<PAYPAL_PRODUCT_ID_SUPER_SPEED_PACK_ONE_YEAR>";
        private const string SuperSpeedPackOneYearFastSpringName = "<FASTSPRING_PRODUCT_SUPER_SPEED_PACK_ONE_YEAR>";
        private const string SuperSpeedPackUnlimitedPayPalId = "<PAYPAL_PRODUCT_ID_SUPER_SPEED_PACK_UNLIMITED>";
        private const string SuperSpeedPackUnlimitedFastSpringName = "<FASTSPRING_PRODUCT_SUPER_SPEED_PACK_UNLIMITED>";
        private const string RemoveBrandingOneYearPayPalId = "<PAYPAL_PRODUCT_ID_REMOVE_BRANDING_ONE_YEAR>";
        private const string RemoveBrandingOneYearFastSpringName = "<FASTSPRING_PRODUCT_REMOVE_BRANDING_ONE_YEAR>";
        private const string RemoveBrandingUnlimitedPayPalId = "<PAYPAL_PRODUCT_ID_REMOVE_BRANDING_UNLIMITED>";
        private const string RemoveBrandingUnlimitedFastSpringName = "<FASTSPRING_PRODUCT_REMOVE_BRANDING_UNLIMITED>";

        // Placeholders: the Amplitude key, the addresses of the funnel, backend and media-info servers and the funnel batch size are not in the tree.
        private const string AmplitudeApiKey = "<AMPLITUDE_API_KEY>";
        private const string FunnelsUrl = "https://funnels.example/";
        private const string DravotoAnalyticsUrl = "https://dravoto-analytics.example/";
        private const string MediaInfoUrl = "https://media-info.example/";
        private const int FunnelsBatchSize = 10;

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly GoogleAnalyticsSender _googleAnalyticsSender;
        private readonly OfferCurrencyProvider _currency;
        private readonly ReactivateKeyService _reactivateKeyService;
        private readonly AnalyticsCollectorProvider _subtitlesPackAnalyticsCollectorProvider;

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
            SplitTests.InitWith(CreateSplitTestingService(regedit));
            AssignGlobalSettings.SetDefaultGlobalSettings();

            var httpClient = new HttpClient();
            var userId = ApplicationSettings.UserID.ToString();
            var sessionId = ApplicationSettings.SessionId.ToString();
            var country = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            _googleAnalyticsSender = new GoogleAnalyticsSender(httpClient, userId);
            var feedbackAnalyticsCollectorProvider = new AnalyticsCollectorProvider(GATrackingBuckets.FVCPackTrackingID, userId, "Feedback",
                () => ApplicationSettings.IsStatisticsInstalled);
            Analytics = new Analytics.Analytics(!ApplicationSettings.IsStatisticsInstalled, new IAnalyticsSender[]
            {
                _googleAnalyticsSender,
                new UserBehaviourAnalyticsSender(httpClient, userId, sessionId, country),
                new RealtimeDiagnosticsSender(httpClient, country, EnvironmentProvider, ApplicationName, version, new YoutubeIssues()),
                new RealtimeEventsSender(httpClient, country, userId, EnvironmentProvider),
                new AmplitudeAnalyticsSender(AmplitudeApiKey, new CommonAmplitudeEventParameters { UserId = userId, Country = country, AppVersion = version,
                    ShortAppName = ApplicationShortName }, httpClient),
                new FunnelEventSender(new AccumulativeHttpSender(httpClient, new Uri(FunnelsUrl), FunnelsBatchSize), userId, sessionId, ApplicationShortName),
                new DravotoAnalyticsSender(httpClient, DravotoAnalyticsUrl, userId, new UserBehaviour { AllowedSendToServer = ApplicationSettings.IsStatisticsInstalled }),
                new MediaInfoSender(httpClient, userId, sessionId, ApplicationShortName, new Uri(MediaInfoUrl)),
                new FeedbackAnalyticsSender(feedbackAnalyticsCollectorProvider)
            }, new ElapsedTimer());

            DialogShower = new DravotoDialogShower();
            _currency = new OfferCurrencyProvider(country);
            _reactivateKeyService = new ReactivateKeyService(DialogShower, new ReactivateKeyApi(new WebClient(), EnvironmentProvider),
                new SoftwareHashCalculator(), new ReactivateKeyTextProvider(), Analytics);
            _subtitlesPackAnalyticsCollectorProvider = new AnalyticsCollectorProvider(GATrackingBuckets.FVCSubtitlesPackTrackingID, userId, "Subtitles Pack",
                () => ApplicationSettings.IsStatisticsInstalled);
            BusinessLicenseManager = new BusinessLicenseManager(Options, CreateLicenseChecker("Business"));
            LicenseManagers = new LicenseManagerCollection(
                new GoldPackLicenseManager(Options, CreateLicenseChecker("GoldPack")),
                new RemoveBrandingLicenseManager(Options, CreateLicenseChecker("RemoveBranding")),
                new SubtitlePackLicenseManager(Options, CreateLicenseChecker("SubtitlesPack")),
                new SuperSalePackLicenseManager(Options, CreateLicenseChecker("SuperSalePack")),
                new SuperSpeedPackLicenseManager(Options, CreateLicenseChecker("SuperSpeedPack")),
                new WebPackLicenseManager(Options, CreateLicenseChecker("WebPack")));

            PackRegistry = new PackRegistry();
            PackRegistry.AddPack(new MegaPack(new LicenseStorage(regedit, "MegaPackLicenseKey"), CreateLicenseChecker("MegaPack")));
            PaymentParametersBuilder = new PaymentParametersBuilder();
            AnalyticsCollectorsProvider = new AnalyticsCollectorsProvider(null, null, null, null,
                new AnalyticsCollectorProvider(GATrackingBuckets.FVCPackTrackingID, userId, "Remove Branding", () => ApplicationSettings.IsStatisticsInstalled),
                null, null, null, null, null, null, null,
                new AnalyticsCollectorProvider(GATrackingBuckets.FVCPackTrackingID, userId, "Mega Pack", () => ApplicationSettings.IsStatisticsInstalled),
                feedbackAnalyticsCollectorProvider);
            LogoJoiner = new LogoJoiner(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logo.png"));
            WatermarkService = new WatermarkService(ApplicationName);
            FeedbackDisplayCondition = new FeedbackDisplayCondition(new FirstLaunchAfterUpdateDetector(regedit, version), Options,
                new FeedbackConfigProvider(ReadFeedbackConfig()));
        }

        public IRegedit Regedit { get; }
        public ApplicationSettings ApplicationSettings { get; }
        public Options Options { get; }
        public IEnvironmentProvider EnvironmentProvider { get; }
        public IAnalytics Analytics { get; }
        public IDravotoDialogShower DialogShower { get; set; }
        public BusinessLicenseManager BusinessLicenseManager { get; }
        public ILicenseManagers LicenseManagers { get; }
        public GoldPack GoldPack { get; private set; }
        public SubtitlesPack SubtitlesPack { get; private set; }
        public SuperSpeedPack SuperSpeedPack { get; private set; }
        public RemoveBrandingPack RemoveBrandingPack { get; private set; }
        public IPackRegistry PackRegistry { get; }
        public PaymentParametersBuilder PaymentParametersBuilder { get; }
        public AnalyticsCollectorsProvider AnalyticsCollectorsProvider { get; }
        public Common.Models.Packs.IPackFactoriesProvider PackFactoriesProvider { get; private set; }
        public IMegaPackSellingWizardFactory MegaPackSellingWizardFactory { get; private set; }
        public ISellingWizardsManager SellingWizardsManager { get; private set; }
        public FeedbackDisplayCondition FeedbackDisplayCondition { get; }

        /// <summary>
        /// The logo and the watermark every job of an unlicensed copy is branded with.
        /// </summary>
        public LogoJoiner LogoJoiner { get; }
        public WatermarkService WatermarkService { get; }

        /// <summary>
        /// The settings of each output, read from the program's key; Apple's (FormatMP4Settings) is also MP3's, as the project saves and restores it.
        /// </summary>
        public static Dictionary<string, SettingsBase> CreateSettingsList()
        {
            var apple = new FormatMP4Settings();
            var settingsList = new Dictionary<string, SettingsBase>
            {
                { "DVD", new DVDSettings() },
                { "BD", new BDSettings() },
                { "Apple", apple },
                { "MP3", apple },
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
        /// The main window's model over the packs, the track rows and the format dialogs, which show through the navigator.
        /// </summary>
        public MainViewModel CreateMainViewModel(INavigator navigator, IAdvertisingPage mainWindowPages)
        {
            return new MainViewModel(Regedit, CreateSettingsList(), mainWindowPages, GoldPack, SubtitlesPack, SuperSpeedPack,
                new TrackViewModelFactory(EnvironmentProvider, ApplicationSettings, Analytics))
            {
                PropertiesViewModelFactory = new PropertiesViewModelFactory(this, navigator),
                ParseManager = new ParseManager(DialogShower)
            };
        }

        /// <summary>
        /// The downloader of a job's web tracks, for the job's settings.
        /// </summary>
        public Downloader CreateDownloader(SettingsBase settings)
        {
            return new Downloader(settings, Options, ApplicationSettings, Analytics);
        }

        /// <summary>
        /// The split tests the program reads, each group rolled once (no remote distributions: the experiments server is a stand-in) and kept in the program's key.
        /// </summary>
        private static ISplitTestingService CreateSplitTestingService(IRegedit regedit)
        {
            var service = new SplitTestingService(new RegistryBasedVariantStorage(regedit), new RemoteExperimentsProvider(), new OrdinaryRandom());
            service.AddSplitTest<FVCImprovedOffersWS608SplitTest>();
            service.AddSplitTest<StayOpenThreePriceOfferV2SplitTest>();
            service.AddSplitTest<UnlimInsteadOfTrialSplitTest>();
            service.AddSplitTest<GtrNoAudioSplitTest>();
            service.AddSplitTest<FileCountSurveySplitTest>();
            service.Initialize();
            return service;
        }

        /// <summary>
        /// With the gift feature on, the gift experiment is rolled once and kept where the product updater reads it; started from the
        /// updater's gift popup (--WithGift) in the gift's group, the program takes the gift: its key is the Web Pack's, checked by the licence server.
        /// True when the gift was taken; a gift server that does not answer gives no gift.
        /// </summary>
        public bool TakeGift(IList<string> arguments, IRegedit giftExperimentRegedit)
        {
            if (!new GiftFeature().IsEnabledFor(arguments)
                || new GiftExperimentFactory(giftExperimentRegedit).GetExperiment().Variant != GiftExperimentVariants.With_Gift
                || !arguments.Contains("--WithGift"))
                return false;
            try
            {
                new GiftManager(new WebClient(), ApplicationSettings.UserID.ToString(),
                    new WebPackLicenseKeySetter(Options, LicenseManagers.WebPackLicenseManager), EnvironmentProvider, Regedit).GetGift();
            }
            catch (System.Net.WebException ex)
            {
                _logger.Warn(ex, "Gift server did not answer");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The licence server's checker for one product, on the server the environment names.
        /// </summary>
        public ILicenseChecker CreateLicenseChecker(string productId)
        {
            return new LicenseChecker(productId, new WebClient(), new SoftwareHashCalculator(), EnvironmentProvider);
        }

        /// <summary>
        /// The feedback switch shipped beside the program (FeedbackConfig.json); without the file feedback is off.
        /// </summary>
        private static string ReadFeedbackConfig()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FeedbackConfig.json");
            return File.Exists(path) ? File.ReadAllText(path) : "null";
        }

        /// <summary>
        /// The feedback window's view model: the rating goes to the feedback server the environment names.
        /// </summary>
        public FeedbackViewModel CreateFeedback(INavigator navigator)
        {
            var messageBuilder = new FeedbackMessageBuilder(ApplicationSettings.UserID, ApplicationSettings.CurrentApplication, ApplicationSettings.Version,
                new Dictionary<string, string>());
            return new FeedbackViewModel(new FeedbackModel(new WebClient(), Options, messageBuilder, Analytics, EnvironmentProvider), navigator,
                new CommentHintProvider(DravotoFeedback.FeedbackWindowTextboxHint123, DravotoFeedback.FeedbackWindowTextboxHint, DravotoFeedback.FeedbackWindowTextboxHint5));
        }

        /// <summary>
        /// The Mega Pack's selling wizards, which show their steps through App's navigator and run them on App's executor. Its prices are a
        /// placeholder (vendor data not in the tree); nothing in the program starts the gold exit offer or the already-have-a-key wizard, so the
        /// manager gets neither factory. The offer wall's features are the lists of the wizard's tunnel.
        /// </summary>
        public void CreateSellingWizards(INavigator navigator, IExecutor executor)
        {
            var megaPack = PackRegistry.GetPack<MegaPack>();
            var country = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            var prices = new SubscriptionPricesPlaceholder();
            var httpClient = new HttpClient();
            var offerwallTunnelMap = new OfferwallTunnelMap();
            var fileCountSurveyDetector = new FileCountSurveyDetector();
            MegaPackSellingWizardFactory = new MegaPackEverywhereSellingWizardFactory(megaPack, navigator, prices, _currency,
                new KeyValidationTextProvider(global::Monetization.Resources.Monetization.FVCMegaPackInstalledWindowText), CreateLicenseChecker("MegaPack"),
                new PackActivationNotifyDialogShower(new MegaPackInstalledTextProvider()), executor,
                new KeyActivationStatisticsSender(Analytics, ApplicationShortName), Analytics,
                new PayPalSystem(executor, new UrlOpener(), new PayPalLinkGenerator(EnvironmentProvider, Analytics, httpClient, Options.CultureInfo.Name, prices), null),
                new PayPalSystem(executor, new UrlOpener(), new FvcFastSpringLinkGenerator(country, null, new DirectContextualCommerceUriProvider(EnvironmentProvider)), null),
                new PayPalSystem(executor, new UrlOpener(), new PaddleLinkGenerator(country, null, EnvironmentProvider, Analytics, httpClient, prices), null),
                _reactivateKeyService, new GiraffeDisplayCondition(() => megaPack.IsInstalled), new PackOffersFactory(_currency), PackAnalyticsSender.Create(),
                PaymentParametersBuilder, PackAnalyticsSender.Create(), new AutoActivationService(new LicenseKeyReceiver(EnvironmentProvider, new HttpClientFactory())),
                ApplicationSettings, null, new SucceededPurchaseObserver(), offerwallTunnelMap, null,
                new OfferFeatureProvider(fileCountSurveyDetector, new MegaPackEverywhereTextProvidersFactory(offerwallTunnelMap, fileCountSurveyDetector)));
            SellingWizardsManager = new SellingWizardsManager(MegaPackSellingWizardFactory, null, null);
        }

        /// <summary>
        /// The three packs the main window installs and the remove-branding pack the Help menu installs, at the prices of the pack price table; each shows its offer through the given view factory.
        /// The Help menu's pack factories build a new Remove Branding or Super Speed pack for each install.
        /// </summary>
        public void CreatePacks(IPackOfferViewFactory packOfferViewFactory)
        {
            var userId = ApplicationSettings.UserID.ToString();
            var culture = CultureInfo.CurrentUICulture;
            Func<bool> statisticsAllowed = () => ApplicationSettings.IsStatisticsInstalled;
            var prices = new PackPricesProviderFactory(new DefaultPackPricesProvider());
            var bannedKeys = new AnalyticsCollectorProvider(GATrackingBuckets.FVCPackBannedKeysTrackingID, userId, "FVC PacksBans", statisticsAllowed).GetInstance();
            var keySender = new KeyActivationStatisticsSender(Analytics, ApplicationShortName);

            var goldPrices = prices.GetGoldPackPricesProvider();
            GoldPack = new GoldPack(null,
                CreatePaymentFactory(GoldPackOneYearPayPalId, GoldPackOneYearFastSpringName, goldPrices.GetOneYearPrice(), _currency),
                CreatePaymentFactory(GoldPackUnlimitedPayPalId, GoldPackUnlimitedFastSpringName, goldPrices.GetUnlimitedPrice(), _currency),
                CreatePaymentCheckerFactory("GoldPack"), goldPrices, _currency, Analytics,
                new AnalyticsCollectorProvider(GATrackingBuckets.FVCPackTrackingID, userId, "Sales Pipeline", statisticsAllowed), bannedKeys,
                new GoldPackLicenseKeySetter(Options, LicenseManagers.GoldPackLicenseManager), EnvironmentProvider, culture, keySender,
                packOfferViewFactory, _reactivateKeyService);

            var subtitlesPrices = prices.GetSubtitlesPackPricesProvider();
            SubtitlesPack = new SubtitlesPack(
                CreatePaymentFactory(SubtitlesPackOneYearPayPalId, SubtitlesPackOneYearFastSpringName, subtitlesPrices.GetOneYearPrice(), _currency),
                CreatePaymentFactory(SubtitlesPackUnlimitedPayPalId, SubtitlesPackUnlimitedFastSpringName, subtitlesPrices.GetUnlimitedPrice(), _currency),
                CreatePaymentCheckerFactory("SubtitlesPack"), subtitlesPrices, _currency,
                new SubtitlesPackLicenseKeySetter(Options, LicenseManagers.SubtitlePackLicenseManager),
                _subtitlesPackAnalyticsCollectorProvider, bannedKeys,
                EnvironmentProvider, culture, keySender, packOfferViewFactory, new LegacyPackWizardFactory(), _reactivateKeyService, new UrlOpener());

            var superSpeedPrices = prices.GetSuperSpeedPricesProvider();
            SuperSpeedPack NewSuperSpeedPack() => new SuperSpeedPack(
                CreatePaymentFactory(SuperSpeedPackOneYearPayPalId, SuperSpeedPackOneYearFastSpringName, superSpeedPrices.GetOneYearPrice(), _currency),
                CreatePaymentFactory(SuperSpeedPackUnlimitedPayPalId, SuperSpeedPackUnlimitedFastSpringName, superSpeedPrices.GetUnlimitedPrice(), _currency),
                CreatePaymentCheckerFactory("SuperSpeedPack"), superSpeedPrices, _currency,
                new SuperSpeedPackLicenseKeySetter(Options, LicenseManagers.SuperSpeedPackLicenseManager),
                new AnalyticsCollectorProvider(GATrackingBuckets.FVCPackTrackingID, userId, "Speed Pack", statisticsAllowed), bannedKeys,
                EnvironmentProvider, culture, keySender, packOfferViewFactory, new LegacyPackWizardFactory(), _reactivateKeyService, new UrlOpener());

            var removeBrandingPrices = prices.GetRemoveBrandingPricesProvider();
            RemoveBrandingPack NewRemoveBrandingPack() => new RemoveBrandingPack(null,
                CreatePaymentFactory(RemoveBrandingOneYearPayPalId, RemoveBrandingOneYearFastSpringName, removeBrandingPrices.GetOneYearPrice(), _currency),
                CreatePaymentFactory(RemoveBrandingUnlimitedPayPalId, RemoveBrandingUnlimitedFastSpringName, removeBrandingPrices.GetUnlimitedPrice(), _currency),
                CreatePaymentCheckerFactory("RemoveBranding"), removeBrandingPrices, _currency, Analytics,
                AnalyticsCollectorsProvider.RemoveBrandingAnalyticsCollectorProvider.GetInstance(), AnalyticsCollectorsProvider.RemoveBrandingAnalyticsCollectorProvider,
                bannedKeys, new RemoveBrandingLicenseKeySetter(Options, LicenseManagers.RemoveBrandingLicenseManager), EnvironmentProvider, culture, keySender,
                packOfferViewFactory, _reactivateKeyService);

            SuperSpeedPack = NewSuperSpeedPack();
            RemoveBrandingPack = NewRemoveBrandingPack();
            PackFactoriesProvider = new PackFactoriesProvider(NewRemoveBrandingPack, NewSuperSpeedPack);
        }

        /// <summary>
        /// The main window's banner pages in their order: the new-version banner, then the Subtitles Pack's banner (for the start's pack);
        /// when a page asks to be shown again, the main window chooses anew.
        /// </summary>
        public OrderedAdvertisingPageViewModel CreateMainWindowPages(IAdvertisingPage updatePage)
        {
            return new OrderedAdvertisingPageViewModel(new List<IAdvertisingPage>
            {
                updatePage,
                new SubtitlesPackPageViewModel(MaxShowCountForPacks, new PackFactoriesProvider.PackFactory(() => SubtitlesPack),
                    _subtitlesPackAnalyticsCollectorProvider, Options, LicenseManagers, EnvironmentProvider, null, ApplicationSettings, BusinessLicenseManager.EnsureLicenseIsValid())
            });
        }

        private IPaymentFactory CreatePaymentFactory(string payPalProductId, string fastSpringProductName, double price, IOfferCurrencyProvider currency)
        {
            return new PaymentFactory(payPalProductId, fastSpringProductName, EnvironmentProvider, price, ApplicationSettings.Culture,
                ApplicationSettings.UserID, null, currency, Analytics, new HttpClient());
        }

        /// <summary>
        /// A key typed in a pack's key screen is checked by the licence server for that pack (the installation date is not in the tree).
        /// </summary>
        private PaymentCheckerFactory CreatePaymentCheckerFactory(string productId)
        {
            return new PaymentCheckerFactory(CreateLicenseChecker(productId), productId, EnvironmentProvider, DateTime.MinValue,
                ApplicationSettings.Version, new SoftwareHashCalculator());
        }

        /// <summary>
        /// Saves the options the session changed (such as the shown counters), removes the session's autosave (a normal exit leaves nothing
        /// to restore), tells the analytics the program closes (the funnel sends its records) and sends what they still hold; called once when the program ends.
        /// </summary>
        public void Shutdown()
        {
            Options.WriteToRegistry();
            WorkingProject.RemoveProject();
            Analytics.HandleEvent(new Analytics.Events.Common.CloseApplicationEvent());
            _googleAnalyticsSender.HandleApplicationShutdown();
            GAnalytics.GAnalytics.GAnalyticsWaiter.Instance.WaitWorkCompleted();
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Analytics.Events.FVC;
using Common;
using Common.Services;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using Regedit = Common.Tools.Regedit;
using ConverterCommon.Models;
using FMMediaSourceLib;
using FMTransformBaseLib;
using Microsoft.Win32;
using SplitTesting;
using SplitTesting.Tests;
using VideoConverter.Tests.Helpers;
using VideoConverter.Tools.LicenseManagers;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.ProgressViewModels;
using VideoConverter.ViewModels.SettingsViewModels;
using VideoConverter.ViewModels.TrackViewModels;
using WelroTo;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class StartTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.Start." + Guid.NewGuid().ToString("N");
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        private readonly List<ConversionSuperSpeedPackProgressViewModel> _jobs = new List<ConversionSuperSpeedPackProgressViewModel>();

        public void Dispose()
        {
            foreach (var window in _jobs)
            {
                window.Close();
                ((ConvertManager)window.Manager).Converter.Close();
            }
            WorkingProject.RemoveProject();
            Track.Tracks.Clear();
            Options.Instance?.DeleteTempFolder();
            // HTML5Settings saves itself from its finalizer through the shared SettingsBase.Regedit: not during the next test
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Registry.CurrentUser.DeleteSubKeyTree(_path, false);
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
            SplitTests.Clear();
        }

        [Fact]
        public void TheStartRollsTheSplitTestsOnceAndKeepsTheirGroupsInTheRegistry()
        {
            SplitTests.Clear();
            new AppServices(new Regedit(_path));
            var group = SplitTests.GetSplitTestGroupFor<FVCImprovedOffersWS608SplitTest>();
            var saved = SavedSplitTestGroups();

            Assert.Equal(group == FVCImprovedOffersWS608SplitTest.Groups.Enabled, ImprovedOffers.IsEnabled);
            Assert.Equal(group.GroupName, saved["fvcImprovedOffersWS608"]);
            Assert.DoesNotContain(null, saved.Values);

            SplitTests.Clear();
            new AppServices(new Regedit(_path));

            Assert.Same(group, SplitTests.GetSplitTestGroupFor<FVCImprovedOffersWS608SplitTest>());
            Assert.Equal(saved, SavedSplitTestGroups());
        }

        private Dictionary<string, string> SavedSplitTestGroups()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(_path))
                return new ISplitTest[] { new FVCImprovedOffersWS608SplitTest(), new StayOpenThreePriceOfferV2SplitTest(), new UnlimInsteadOfTrialSplitTest(),
                    new GtrNoAudioSplitTest(), new FileCountSurveySplitTest() }.ToDictionary(t => t.StorageKey, t => key.GetValue(t.StorageKey) as string);
        }

        /// <summary>Mono's HttpClient takes its proxy from http_proxy, not from WebRequest.DefaultWebProxy as .NET Framework's does.</summary>
        [Fact]
        public void WithStatisticsOnTheStartsAnalyticsPostsWindowsAndCommands()
        {
            new ApplicationSettings(new Regedit(_path)) { IsStatisticsInstalled = true };
            var httpProxy = Environment.GetEnvironmentVariable("http_proxy");
            using (var server = new LocalHttpServer(request => (200, "")))
            using (server.AsDefaultProxy())
            {
                Environment.SetEnvironmentVariable("http_proxy", server.Address);
                try
                {
                    var services = new AppServices(new Regedit(_path));

                    services.Analytics.HandleEvent(new OpenWindowEvent("VideoConverter.Views.MainView"));
                    services.Analytics.HandleEvent(new CommandExecutionStartedEvent("AddVideo"));

                    Func<string[]> posted = () => { lock (server.Requests) return server.Requests.Where(r => r.Url == "http://staging-analytic-users.example/events_receiver.php").Select(r => r.Body).ToArray(); };
                    Assert.True(SpinWait.SpinUntil(() => posted().Length == 2, 10000));
                    var bodies = string.Join("\n", posted());
                    Assert.Contains("\"EventName\":\"Open window\",\"EventLabel\":\"VideoConverter.Views.MainView\"", bodies);
                    Assert.Contains("\"EventName\":\"Execute command\",\"EventLabel\":\"AddVideo\"", bodies);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("http_proxy", httpProxy);
                }
            }
        }

        /// <summary>The licence server's https address is reached through the proxy as a tunnel, which the local server refuses.</summary>
        [Fact]
        public void StartedFromTheUpdatersGiftPopup_TheStartTakesTheGiftAndItsKeyIsNotLicensed()
        {
            var giftExperiment = new Regedit(_path + @"\Content");
            giftExperiment.SetValue("gift", "With_Gift");
            using (var server = new LocalHttpServer(r => r.Url.Contains("/GetGift/") ? (200, "GIFT-KEY") : (403, "")))
            using (server.AsDefaultProxy())
            {
                var services = new AppServices(new Regedit(_path));

                Assert.False(services.TakeGift(new[] { "--GiftFeature" }, giftExperiment));
                Assert.Empty(server.Requests);
                Assert.True(services.TakeGift(new[] { "--GiftFeature", "--WithGift" }, giftExperiment));

                Assert.Equal("http://activation.vendor.example/GetGift/webPack.php?guid=" + services.ApplicationSettings.UserID, server.Requests[0].Url);
                Assert.Equal("GIFT-KEY", services.Options.WebPackLicenseKey);
                Assert.Equal("CONNECT", server.Requests[1].Method);
                Assert.StartsWith("activation.licensing.example", server.Requests[1].Url);
                Assert.False(services.Options.WebPackActivated);
            }
        }

        [Fact]
        public void FavouriteFormatsSurviveARestart()
        {
            var mainViewModel = new MainViewModel(new Regedit(_path), null, null, null, null, null);
            mainViewModel.SetFavourite("MP4", true);
            mainViewModel.SetFavourite("AVI", true);
            mainViewModel.SetFavourite("DVD", true);
            mainViewModel.SetFavourite("AVI", false);

            var restarted = new MainViewModel(new Regedit(_path), null, null, null, null, null);

            Assert.Equal(new[] { "DVD", "MP4" }, restarted.FavouriteFormats);
        }
    
        private MainViewModel MainViewModelOverUpdateServer(out AppServices services)
        {
            services = new AppServices(new Regedit(_path));
            var updatePage = new UpdatePageViewModel(services.Options, services.Regedit, false, services.ApplicationSettings, null, null);
            return new MainViewModel(services.Regedit, null, updatePage, null, null, null);
        }

        [Fact]
        public async Task NewVersionShowsTheUpdateBannerAndTheThirdShowingResetsThePromotionCounters()
        {
            using (var server = new LocalHttpServer(request => (200, "<UpdateInfo><AppVersion>99.0</AppVersion><DownloadURL>http://127.0.0.1/setup.exe</DownloadURL></UpdateInfo>")))
            using (server.AsDefaultProxy())
            {
                var mainViewModel = MainViewModelOverUpdateServer(out var services);
                services.ApplicationSettings.UpdateAlreadyShownTimes = 2;
                services.Options.GoldPackAlreadyShownTimes = 4;

                await mainViewModel.CheckForUpdateAsync();

                Assert.True(mainViewModel.IsUpdatePageVisible);
                Assert.StartsWith("http://www.update-server.example/update?id=DravotoVideoConverter&", server.Requests[0].Url);
                Assert.Equal(3, services.ApplicationSettings.UpdateAlreadyShownTimes);
                Assert.Equal(0, services.Options.GoldPackAlreadyShownTimes);
            }
        }

        [Fact]
        public async Task UnreachableUpdateServerLeavesTheBannerHidden()
        {
            using (var server = new LocalHttpServer(request => (500, "")))
            using (server.AsDefaultProxy())
            {
                var mainViewModel = MainViewModelOverUpdateServer(out var services);

                await mainViewModel.CheckForUpdateAsync();

                Assert.False(mainViewModel.IsUpdatePageVisible);
                Assert.Equal(0, services.ApplicationSettings.UpdateAlreadyShownTimes);
            }
        }

        /// <summary>
        /// A normal start over the test's key, whose output folder (OutputDirectory, as an earlier session saved it) is a new folder
        /// holding a clip; the clip is the list's one row (a row without its picture: the rows' images need WPF).
        /// </summary>
        private MainViewModel StartWithAClip(RecordingNavigator navigator, out AppServices services)
        {
            Directory.CreateDirectory(_folder);
            new Regedit(_path).SetValue("OutputDirectory", _folder);
            services = new AppServices(new Regedit(_path));
            var mainViewModel = services.CreateMainViewModel(navigator, null);
            var clip = new VideoTrack
            {
                FileName = Path.Combine(_folder, "clip.avi"), Title = "clip", Duration = TimeSpan.FromSeconds(10),
                VideoFormat = new FormatCodecVideo { Width = 1920, Height = 1080, Bitrate = 8000000, FrameRate = 25 },
                AudioFormat = new FormatCodecAudio { Bitrate = 192000, SampleRate = 48000, Channels = 2 }
            };
            File.Copy(OneClipJobTestBase.MediaClip, clip.FileName);
            Track.Tracks.Clear();
            Track.Tracks.Add(clip);
            mainViewModel.Tracks.Add(new ProjectTests.Row(clip));
            return mainViewModel;
        }

        /// <summary>
        /// The MP4 dialog's Convert after a normal start, shown in its progress window: the job's source once the engine took it.
        /// </summary>
        private ConvertSource ConvertAfterAStart(out AppServices services)
        {
            var navigator = new RecordingNavigator { User = shown => (shown as ConvertPropertiesViewModel)?.ConvertCommand.Execute(null) };
            StartWithAClip(navigator, out services).ChooseFormat("MP4");
            var window = Assert.IsType<ConversionSuperSpeedPackProgressViewModel>(navigator.Shown[1]);
            _jobs.Add(window);
            var converter = ((ConvertManager)window.Manager).Converter;
            converter.CheckConvertStatus(null, EventArgs.Empty);
            return converter.SourceQueue[0];
        }

        [Fact]
        public void ChoosingAFormatOpensItsSettingsDialogThroughTheNavigator()
        {
            var navigator = new RecordingNavigator();
            var mainViewModel = StartWithAClip(navigator, out _);

            mainViewModel.ChooseFormat("Apple");
            mainViewModel.ChooseFormat("MP4");
            mainViewModel.ChooseFormat("Youtube");

            Assert.Equal(2, navigator.Shown.Count);
            var device = Assert.IsType<CellPhonePropertiesViewModel>(navigator.Shown[0]);
            Assert.Equal(Path.Combine(_folder, "clip.mp4"), device.OutputPathCurrent);
            var chooser = Assert.IsType<ChooseFormatPropertiesViewModel>(navigator.Shown[1]);
            Assert.Equal("MP4", chooser.SelectedFormat);
            Assert.NotEmpty(chooser.PresetList);
            Assert.Equal("Youtube", SettingsBase.CurrentFormat);
        }

        [Fact]
        public void AFormatPickedInTheOpenChooserGetsItsPresets()
        {
            var navigator = new RecordingNavigator();
            StartWithAClip(navigator, out _).ChooseFormat("MP4");
            var chooser = Assert.IsType<ChooseFormatPropertiesViewModel>(navigator.Shown[0]);

            chooser.SelectedFormat = "AVI";

            Assert.Equal(new[] { "AVI 480p" }, chooser.PresetList.Cast<PresetViewModel>().Select(preset => preset.Name));
        }

        [Fact]
        public void AConversionStartedFromAFormatDialogMakesTheStartAskForFeedback()
        {
            ConvertAfterAStart(out var services);

            Assert.True(services.FeedbackDisplayCondition.IsNeedToShow());
        }

        [Fact]
        public void AConversionAfterANormalStartGoesToTheRegistrysOutputFolder()
        {
            Assert.Equal(Path.Combine(_folder, "clip.mp4"), ConvertAfterAStart(out _).OutputPath);
        }

        [Fact]
        public void AnUnlicensedConversionGetsTheProgramsLogoAndWatermark()
        {
            var join = Assert.IsType<MediaSourceJoinClass>(ConvertAfterAStart(out _).MediaSourceJoin);

            var logo = Assert.IsType<MediaSourceImageClass>(join.Sources[1].Source);
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logo.png"), logo.FileName);
            Assert.Equal(LogoJoiner.LogoDuration, logo.DurationOriginal);
            var watermark = Assert.IsType<TransformQueueClass>(((MediaSource)join.Sources[0].Source).GetTrackTransform(16, 0));
            Assert.Equal("DravotoVideoConverter", Assert.IsType<TransformSubtitleClass>(watermark.GetAt(0)).Text);
        }

        [Fact]
        public void ANormalExitLeavesNoAutosave()
        {
            ConvertAfterAStart(out var services);
            var autosave = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Dravoto\\MiroVia\\Projects"))
                .GetFiles("Autosave*").OrderBy(file => file.LastWriteTimeUtc).Last().FullName;

            services.Shutdown();

            Assert.False(File.Exists(autosave));
        }

        [Fact]
        public void APastedMediaAddressOnALocalServerBecomesARow()
        {
            // a new process: no web settings until the start sets them
            global::GlobalSettings.GlobalSettings.Init(null);
            var mainViewModel = new AppServices(new Regedit(_path)).CreateMainViewModel(new RecordingNavigator(), null);
            using (var server = new LocalHttpServer(request => (200, "media")))
            {
                var url = server.Address + "video/clip.mp4";

                mainViewModel.AddFiles(new[] { url });

                Assert.True(SpinWait.SpinUntil(() => mainViewModel.Tracks.Count == 1, 10000));
                var row = Assert.IsType<UrlTrackViewModel>(mainViewModel.Tracks[0]);
                Assert.Equal(url, ((URLTrackBase)row.Track).URLPath);
            }
        }

        /// <summary>
        /// 028 migrates the pack's key and activation into the program's key, as an earlier version's install left them.
        /// </summary>
        private void MigrateBy028(string pack, string key)
        {
            new global::MigrationTool.Services.LicenseActivator(new global::MigrationTool.Utils.Regedit(_path), new global::MigrationTool.Utils.DataProtector())
                .InstallFrom(new global::MigrationTool.DataAccessLayer.Response
                {
                    ActivatedPacks = new List<global::MigrationTool.DataAccessLayer.Pack> { new global::MigrationTool.DataAccessLayer.Pack(pack, key) }
                });
        }

        [Fact]
        public void ARemoveBrandingPackMigratedBy028ReadsAsActivated()
        {
            MigrateBy028("RemoveBrandingPack", "BRAND-1");

            var services = new AppServices(new Regedit(_path));

            Assert.Equal("BRAND-1", services.Options.RemoveBrandingLicenseKey);
            Assert.True(services.Options.RemoveBrandingActivated);
        }

        [Fact]
        public void AMigratedKeyIsWhatTheLicenceManagerSendsToTheRefusingLicenceServer()
        {
            MigrateBy028("SubtitlesPack", "SUBS-1");
            var services = new AppServices(new Regedit(_path));
            using (var server = new LocalHttpServer(request => (200, "{\"IsKeyValid\":false}")))
            {
                var manager = new SubtitlePackLicenseManager(services.Options,
                    new LicenseChecker("SubtitlesPack", new WebClient(), new SoftwareHashCalculator(), new Uri(server.Address)));

                Assert.False(manager.EnsureLicenseIsValid());
                Assert.Contains("&key=SUBS-1&", Assert.Single(server.Requests).Url);
            }
        }
    }
}

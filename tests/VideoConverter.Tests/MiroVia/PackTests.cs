using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Analytics;
using Analytics.Events;
using Common.Monetization;
using Common.Services;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using Common.Tools.Web;
using Microsoft.Win32;
using Monetization.Payments;
using Monetization.Services;
using Monetization.Services.ReactivateKey;
using VideoConverter.Models.DaoLayer;
using VideoConverter.Models.Packs;
using VideoConverter.Monetization;
using VideoConverter.Services;
using VideoConverter.Services.LicenseKeySetters;
using VideoConverter.Tests.Helpers;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.Packs.Advertising;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.ViewModels.Packs.Install.Wizard;
using VideoConverter.Views;
using Xunit;
using Regedit = Common.Tools.Regedit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class PackTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.Packs." + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(_path, false);
        }

        [Fact]
        public void SubtitlesPackInstall_PaysByCardForTheUnlimitedTerm_AndNeitherAnEmailNorARefusedKeyIsInstalled()
        {
            using (var server = new LicenseServer.LicenseServer())
            {
                var services = new AppServices(new Regedit(_path));
                var analytics = new RecordingAnalytics();
                var urlOpener = new RecordingUrlOpener();
                var view = new ScriptedOfferView();
                var pack = CreateSubtitlesPack(services, server.Address, view, analytics, urlOpener);
                var completed = false;
                var failed = false;
                pack.InstallComplete += (s, e) => completed = true;
                pack.InstallFailed += () => failed = true;
                KeyValidationResult emailResult = null;
                view.Script = main =>
                {
                    var offer = Assert.IsType<InstallTwoPricesSubtitlesPackStartingViewModel>(main.Current);
                    Assert.Equal("29", offer.UnlimitedPrice);
                    offer.ActivatePackByCardCommand.Execute(null);
                    var enterKey = Assert.IsType<InstallPackEnterKeyViewModel>(main.Current);
                    var activation = Assert.IsAssignableFrom<PaymentActivationViewModel>(enterKey.ActivationViewModel);
                    activation.Key = "buyer@mail.example";
                    emailResult = activation.KeyValidationResult;
                    activation.Key = "AAAA-BBBB-CCCC-DDDD";
                    Assert.False(activation.IsKeyValid);
                    enterKey.CloseCommand.Execute(null);
                };

                pack.Install("From menu");

                Assert.Equal(new Uri("https://pay.example/unlimited/card"), Assert.Single(urlOpener.Opened));
                Assert.True(emailResult.IsMail);
                Assert.False(emailResult.CanAcceptKey);
                Assert.True(view.Closed);
                Assert.True(completed);
                Assert.False(failed);
                Assert.True(string.IsNullOrEmpty(services.Options.SubtitlesPackLicenseKey));
                Assert.False(services.Options.SubtitlesPackActivated);
                Assert.DoesNotContain(analytics.Events, e => e is LicenseKeyActivatedInCommonActivationWindowEvent);
            }
        }

        [Fact]
        public void GoldPackOfferWindowThatFailsToShow_ReportsTheFailureBeforeCompletion()
        {
            var services = new AppServices(new Regedit(_path));
            object shown = null;
            var view = new ScriptedOfferView { Script = main => { shown = main.Current; throw new InvalidOperationException("no window"); } };
            var analytics = new RecordingAnalytics();
            var checker = new LicenseChecker("GoldPack", new WebClient(), new SoftwareHashCalculator(), new Uri("http://127.0.0.1:9/"));
            var pack = new GoldPack(null, new FixedPaymentFactory("one-year"), new FixedPaymentFactory("unlimited"),
                new PaymentCheckerFactory(checker, "GoldPack", services.EnvironmentProvider, DateTime.Today, "1.0", new SoftwareHashCalculator()),
                new PackTwoPricesProvider(Packs.Gold, new PriceTable()), new OfferCurrencyProvider("US"), analytics,
                new AnalyticsCollectorProvider("UA-0", "client", "FVC Gold", () => false), null,
                new GoldPackLicenseKeySetter(services.Options, services.LicenseManagers.GoldPackLicenseManager), services.EnvironmentProvider,
                CultureInfo.InvariantCulture, new KeyActivationStatisticsSender(analytics, "FVC"), view, new ReactivateKeyService(null, null, null, null, analytics));
            var events = new List<string>();
            pack.InstallFailed += () => events.Add("failed");
            pack.InstallComplete += (s, e) => events.Add("complete");

            pack.Install("From menu");

            Assert.IsType<InstallTwoPricesGoldPackStartingViewModel>(shown);
            Assert.Equal(new[] { "failed", "complete" }, events);
        }

        [Fact]
        public void ThePacksTheStartCreatesOpenTheirOffersAtThePriceTablesPrices()
        {
            var services = new AppServices(new Regedit(_path));
            var offers = new List<InstallTwoPricesPackStartingViewModelBase>();
            services.CreatePacks(new ScriptedOfferView { Script = main => offers.Add((InstallTwoPricesPackStartingViewModelBase)main.Current) });
            var failed = false;

            foreach (var pack in new BasePack[] { services.GoldPack, services.SubtitlesPack, services.SuperSpeedPack })
            {
                pack.InstallFailed += () => failed = true;
                pack.Install("From menu");
            }

            Assert.False(failed);
            Assert.IsType<InstallTwoPricesGoldPackStartingViewModel>(offers[0]);
            Assert.IsType<InstallTwoPricesSubtitlesPackStartingViewModel>(offers[1]);
            Assert.IsType<InstallTwoPricesSuperSpeedPackStartingViewModel>(offers[2]);
            Assert.Equal(new[] { "19.99", "19.99", "9" }, offers.ConvertAll(offer => offer.UnlimitedPrice));
        }

        [Fact]
        public async Task WithNoNewVersionAnnounced_TheMainWindowShowsTheUnlicensedSubtitlesPacksBanner_AndItsInstallOpensThePacksOffer()
        {
            var current = typeof(UpdatePageViewModel).Assembly.GetName().Version;
            using (var server = new LocalHttpServer(request => (200, "<UpdateInfo><AppVersion>" + current + "</AppVersion><DownloadURL>http://127.0.0.1/setup.exe</DownloadURL></UpdateInfo>")))
            using (server.AsDefaultProxy())
            {
                var services = new AppServices(new Regedit(_path));
                object offer = null;
                services.CreatePacks(new ScriptedOfferView { Script = main => offer = main.Current });
                var pages = services.CreateMainWindowPages(new UpdatePageViewModel(services.Options, services.Regedit, false, services.ApplicationSettings, null, null));
                var mainViewModel = new MainViewModel(services.Regedit, null, pages, services.GoldPack, services.SubtitlesPack, services.SuperSpeedPack);

                await mainViewModel.CheckForUpdateAsync();

                Assert.True(mainViewModel.IsUpdatePageVisible);
                Assert.Contains(server.Requests, r => r.Url.Contains("/update?"));
                var banner = Assert.IsType<SubtitlesPackPageViewModel>(pages.CurrentPage);
                Assert.Equal(1, services.Options.SubtitlesPackAlreadyShownTimes);
                Assert.Equal(0, services.ApplicationSettings.UpdateAlreadyShownTimes);

                banner.InstallCommand.Execute(null);

                Assert.IsType<InstallTwoPricesSubtitlesPackStartingViewModel>(offer);
            }
        }

        private static SubtitlesPack CreateSubtitlesPack(AppServices services, Uri licenceServer, IPackOfferViewFactory view, IAnalytics analytics,
            IUrlOpener urlOpener)
        {
            var checker = new LicenseChecker("SubtitlesPack", new WebClient(), new SoftwareHashCalculator(), licenceServer);
            return new SubtitlesPack(new FixedPaymentFactory("one-year"), new FixedPaymentFactory("unlimited"),
                new PaymentCheckerFactory(checker, "SubtitlesPack", services.EnvironmentProvider, DateTime.Today, "1.0", new SoftwareHashCalculator()),
                new PackTwoPricesProvider(Packs.Subtitles, new PriceTable()), new OfferCurrencyProvider("US"),
                new SubtitlesPackLicenseKeySetter(services.Options, services.LicenseManagers.SubtitlePackLicenseManager),
                new AnalyticsCollectorProvider("UA-0", "client", "FVC Subtitles", () => false), null, services.EnvironmentProvider,
                CultureInfo.InvariantCulture, new KeyActivationStatisticsSender(analytics, "FVC"), view, new LegacyPackWizardFactory(),
                new ReactivateKeyService(null, null, null, null, analytics), urlOpener);
        }

        private class ScriptedOfferView : IPackOfferViewFactory, IPackOfferView
        {
            private InstallPackMainViewModel _main;

            public Action<InstallPackMainViewModel> Script { get; set; }

            public bool Closed { get; private set; }

            public event EventHandler DragMoveStartedEvent;

            public event EventHandler DragMoveFinishedEvent;

            public IPackOfferView Create(object ownerWindow, object dataContext)
            {
                _main = (InstallPackMainViewModel)dataContext;
                return this;
            }

            public void CloseWindow(object sender = null, EventArgs args = null) => Closed = true;

            public bool? ShowDialog()
            {
                Script(_main);
                return Closed;
            }
        }

        private class FixedPaymentFactory : IPaymentFactory
        {
            private readonly string _term;

            public FixedPaymentFactory(string term) => _term = term;

            public IWebPayment GetPayPalPayment() => new FixedPayment("https://pay.example/" + _term + "/paypal");

            public IWebPayment GetCardWebPayment() => new FixedPayment("https://pay.example/" + _term + "/card");
        }

        private class FixedPayment : IWebPayment
        {
            private readonly string _link;

            public FixedPayment(string link) => _link = link;

            public string GenerateLink() => _link;
        }

        private class PriceTable : ILocalPackPricesProvider<CountryPacksPrices>
        {
            public CountryPacksPrices GetLocalPackPrices()
            {
                var price = new PackPrice { Unlimited = 29, OneYear = 19 };
                return new CountryPacksPrices { Gold = price, RemoveBranding = price, ToMP3 = price, Subtitles = price, SuperSpeed = price, Web = price };
            }
        }

        private class RecordingUrlOpener : IUrlOpener
        {
            public List<Uri> Opened { get; } = new List<Uri>();

            public void OpenUrl(Uri uri) => Opened.Add(uri);
        }

        private class RecordingAnalytics : IAnalytics
        {
            public List<IEvent> Events { get; } = new List<IEvent>();

            public void HandleEvent(IEvent @event) => Events.Add(@event);

            public long GetElapsedMillis() => 0;
        }
    }
}

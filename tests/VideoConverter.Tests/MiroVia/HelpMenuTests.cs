using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Analytics.Events.FVC;
using Common.Experiments.Tools;
using Common.Services;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using Common.Tools.Web;
using Monetization.Packs;
using Monetization.Payments;
using Monetization.Payments.PriceProvidersInterfaces;
using Monetization.Services;
using Monetization.Services.KeyAutoActivation;
using Monetization.Services.ReactivateKey;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.ViewModels;
using Monetization.Wizards;
using Monetization.Wizards.Mega;
using Microsoft.Win32;
using SplitTesting;
using Toggling.Experiments;
using VideoConverter.Services.EmailGathering;
using VideoConverter.Tests.Helpers;
using VideoConverter.Tests.Monetization;
using VideoConverter.Tests.Toggling;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.Views;
using Xunit;
using WebClient = Common.Tools.WebClient;

namespace VideoConverter.Tests.MiroVia
{
    /// <summary>
    /// HelpMenuViewModel itself does not load under Mono (a WPF Visibility field); its mega pack entry creates the wizard for the
    /// HelpMenu source and starts it, which these tests do through the program's factory.
    /// </summary>
    [Collection("Serial")]
    public class HelpMenuTests
    {
        [Fact]
        public void MegaPackFromTheHelpMenu_KeyRefusedByTheLicenceServerInstallsNothing()
        {
            var splitTests = new SplitTestingService(new TogglingTests.MemoryStorage(), new SellingTests.NoExperiments(), new TogglingTests.FixedRandom());
            splitTests.Initialize();
            SplitTests.Clear();
            SplitTests.InitWith(splitTests);
            try
            {
                using (var server = new LicenseServer.LicenseServer())
                {
                    var checker = new LicenseChecker("MegaPack", new WebClient(), new SoftwareHashCalculator(), server.Address);
                    var storage = new MemoryLicenseStorage();
                    var megaPack = new MegaPack(storage, checker);
                    var navigator = new RecordingNavigator();
                    var analytics = new RecordingAnalytics();
                    var wizards = new MegaPackEverywhereSellingWizardFactory(megaPack, navigator, new SellingTests.Prices(), new OfferCurrencyProvider("US"),
                        new KeyValidationTextProvider("valid"), checker, null, new SyncExecutor(), null, analytics, null, null, null,
                        new ReactivateKeyService(null, null, null, null, analytics), null, new PackOffersFactory(new OfferCurrencyProvider("US")),
                        null, new PaymentParametersBuilder(), null, new AutoActivationService(new LicenseKeyReceiver(new ProductionEnvironment(), null)),
                        null, null, null, new OfferwallTunnelMap(), null, new NoFeatures());

                    wizards.CreateInstance(MegaPackPurchaseFormSource.HelpMenu).Start();
                    var wizard = Assert.IsAssignableFrom<IPackStateViewModel>(Assert.Single(navigator.Shown));
                    Assert.Equal(OfferType.LifeTime, wizard.OfferViewModel.SelectedOfferType);
                    wizard.OfferViewModel.AlreadyHaveKeyCommand.Execute(null);
                    wizard.EnterKeyViewModel.Key = "AAAA-BBBB-CCCC-DDDD";

                    Assert.Contains(analytics.Events, e => e is ShowPackOfferEvent);
                    Assert.False(wizard.EnterKeyViewModel.KeyValidationResult.IsKeyValid);
                    Assert.False(wizard.EnterKeyViewModel.EnterKeyCommand.CanExecute(null));
                    Assert.False(megaPack.IsInstalled);
                    Assert.Null(storage.Key);
                }
            }
            finally
            {
                SplitTests.Clear();
            }
        }

        [Fact]
        public void TheStartJoinsTheHelpMenusPacks_RemoveBrandingOpensItsOwnTwoPriceOffer()
        {
            var path = @"Software\VideoConverter.Tests.Help." + Guid.NewGuid().ToString("N");
            try
            {
                var services = new AppServices(new Regedit(path));
                var offers = new RecordingOfferView();
                services.CreatePacks(offers);
                services.CreateSellingWizards(new RecordingNavigator());

                Assert.False(Assert.IsType<MegaPack>(services.PackRegistry.GetPack<MegaPack>()).IsInstalled);
                Assert.IsType<MegaPackEverywhereSellingWizardFactory>(services.MegaPackSellingWizardFactory);
                Assert.Same(services.SuperSpeedPack, services.PackFactoriesProvider.SuperSpeedPackFactory.CreatePack());

                var failed = false;
                var removeBranding = services.PackFactoriesProvider.RemoveBrandingPackFactory.CreatePack();
                removeBranding.InstallFailed += () => failed = true;
                removeBranding.Install("; From menu");

                var offer = Assert.IsType<InstallTwoPricesRemoveBrandingStartingViewModel>(Assert.Single(offers.Shown));
                Assert.Equal(global::VideoConverter.MiroVia.WndNameInstallRemoveBranding, offer.PackTitle);
                Assert.Equal("19.99", offer.UnlimitedPrice);
                Assert.False(failed);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
        }

        [Fact]
        public void LoginOnStart_SendsAValidAddressToTheContactsService_AndRefusesAnInvalidOne()
        {
            using (var server = new LocalHttpServer(r => (200, string.Empty)))
            {
                var model = new LoginOnStartViewModel(new EmailGatheringService(new StagingEnvironment(), new ProxiedHttpClient(server.Address)), "user-1", "DE");
                var invalid = 0;
                var valid = 0;
                model.InvalidEmailEntered += (s, e) => invalid++;
                model.ContinueWithValidEmail += (s, e) => valid++;

                model.Email = "not an address";
                model.ContinueCommand.Execute(null);
                model.Email = "user@example.com";
                model.IsUserAllowToEmailReceived = false;
                model.ContinueCommand.Execute(null);

                Assert.True(SpinWait.SpinUntil(() => server.Requests.Count > 0, 10000));
                var request = Assert.Single(server.Requests);
                Assert.Contains("staging-contacts.example/api/v1.0/Contacts", request.Url);
                Assert.Equal("{\"email\":\"user@example.com\",\"userIdentifier\":\"user-1\",\"allowToSendInfo\":false,\"country\":\"DE\",\"source\":\"FVC_startup\"}", request.Body);
                Assert.Equal(1, invalid);
                Assert.Equal(1, valid);
            }
        }

        private class ProxiedHttpClient : IHttpClient
        {
            private readonly HttpClient _client;

            public ProxiedHttpClient(string proxy) => _client = new HttpClient(new HttpClientHandler { Proxy = new WebProxy(proxy) });

            public Task<HttpResponseMessage> PostAsync(Uri uri, HttpContent content) => _client.PostAsync(uri, content);
        }

        private class RecordingNavigator : INavigator
        {
            public readonly List<object> Shown = new List<object>();
            public event Action<object> WindowShown;
            public void NavigateTo(object viewModel) { Shown.Add(viewModel); WindowShown?.Invoke(viewModel); }
            public void CloseByInstance(object viewModel) { }
            public void Close(object viewModel) { }
        }

        /// <summary>
        /// 024's OfferViewModel asks features for OfferType.Offerwall, which neither of 024's feature providers gives (see mega notes).
        /// </summary>
        private class NoFeatures : IOfferFeatureProvider
        {
            public List<PackFeature> Provide(OfferType offerType, OfferwallTunnel offerwallTunnel) => new List<PackFeature>();
        }

        private class RecordingOfferView : IPackOfferViewFactory, IPackOfferView
        {
            public readonly List<object> Shown = new List<object>();
            private InstallPackMainViewModel _main;
            public event EventHandler DragMoveStartedEvent;
            public event EventHandler DragMoveFinishedEvent;
            public IPackOfferView Create(object ownerWindow, object dataContext) { _main = (InstallPackMainViewModel)dataContext; return this; }
            public void CloseWindow(object sender = null, EventArgs args = null) { }
            public bool? ShowDialog() { Shown.Add(_main.Current); return false; }
        }

        private class StagingEnvironment : IEnvironmentProvider
        {
            public ApplicationEnvironment GetEnvironment() => ApplicationEnvironment.Staging;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Analytics.Events.FVC;
using Common.Models.Packs;
using Common.Services;
using Common.Tools;
using Common.Tools.Web;
using Monetization.Packs;
using Monetization.Payments;
using Monetization.Services;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.ViewModels;
using Monetization.Wizards.Mega;
using Microsoft.Win32;
using SplitTesting;
using VideoConverter.Services.EmailGathering;
using VideoConverter.Tests.Helpers;
using VideoConverter.Tests.Monetization;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.Views;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    /// <summary>
    /// HelpMenuViewModel itself does not load under Mono (a WPF Visibility field); its mega pack entry creates the wizard for the
    /// HelpMenu source and starts it, its remove branding entry installs a pack from the pack factory that opens the pack's site when
    /// the install fails; these tests do both through the start's services.
    /// </summary>
    [Collection("Serial")]
    public class HelpMenuTests
    {
        [Fact]
        public void MegaPackFromTheHelpMenu_OffersTheHelpTunnelsFeaturesAndTheLicenceServerDoesNotPassATypedKey()
        {
            var path = @"Software\VideoConverter.Tests.Help." + Guid.NewGuid().ToString("N");
            using (var proxy = new LocalHttpServer(r => (502, string.Empty)))
            using (proxy.AsDefaultProxy())
            {
                try
                {
                    var services = new AppServices(new Regedit(path));
                    var navigator = new RecordingNavigator();
                    services.CreateSellingWizards(navigator, new SyncExecutor());

                    services.MegaPackSellingWizardFactory.CreateInstance(MegaPackPurchaseFormSource.HelpMenu).Start();
                    var wizard = Assert.IsAssignableFrom<IPackStateViewModel>(Assert.Single(navigator.Shown));
                    Assert.Equal(new MegaPackEverywhereTrialFeaturesTextProvider(null).PackFeatures.Select(f => f.FeatureText),
                        wizard.OfferViewModel.PackFeatures.Select(f => f.FeatureText));
                    wizard.OfferViewModel.AlreadyHaveKeyCommand.Execute(null);
                    wizard.EnterKeyViewModel.Key = "AAAA-BBBB-CCCC-DDDD";

                    Assert.True(SpinWait.SpinUntil(() => { lock (proxy.Requests) return proxy.Requests.Any(r => r.Method == "CONNECT" && r.Url == "activation.licensing.example:443"); }, 10000));
                    Assert.False(wizard.EnterKeyViewModel.KeyValidationResult.IsKeyValid);
                    Assert.False(wizard.EnterKeyViewModel.EnterKeyCommand.CanExecute(null));
                    Assert.False(services.PackRegistry.GetPack<MegaPack>().IsInstalled);
                }
                finally
                {
                    SplitTests.Clear();
                    Registry.CurrentUser.DeleteSubKeyTree(path, false);
                }
            }
        }

        [Fact]
        public void EachRemoveBrandingClickRunsItsOwnInstall_ARefusedOneOpensThePlaceholderSite()
        {
            var path = @"Software\VideoConverter.Tests.Help." + Guid.NewGuid().ToString("N");
            try
            {
                var services = new AppServices(new Regedit(path));
                var offers = new RecordingOfferView();
                var opener = new RecordingUrlOpener();
                services.CreatePacks(offers);

                for (var click = 0; click < 2; click++)
                    services.PackFactoriesProvider.RemoveBrandingPackFactory.CreatePack().WithInstallFailedUrlOpenerHandler(opener).Install("; From menu");

                Assert.Equal(2, offers.Shown.Count);
                var offer = Assert.IsType<InstallTwoPricesRemoveBrandingStartingViewModel>(offers.Shown[1]);
                Assert.Equal(global::VideoConverter.MiroVia.WndNameInstallRemoveBranding, offer.PackTitle);
                Assert.Equal("19.99", offer.UnlimitedPrice);
                Assert.Equal(new[] { "http://www.example.com/GoldPackSiteUrl", "http://www.example.com/GoldPackSiteUrl" },
                    opener.Opened.Select(u => u.AbsoluteUri));
            }
            finally
            {
                SplitTests.Clear();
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

        private class RecordingOfferView : IPackOfferViewFactory, IPackOfferView
        {
            public readonly List<object> Shown = new List<object>();
            private InstallPackMainViewModel _main;
            public event EventHandler DragMoveStartedEvent;
            public event EventHandler DragMoveFinishedEvent;
            public IPackOfferView Create(object ownerWindow, object dataContext) { _main = (InstallPackMainViewModel)dataContext; return this; }
            public void CloseWindow(object sender = null, EventArgs args = null) { }
            public bool? ShowDialog() { Shown.Add(_main.Current); throw new InvalidOperationException("the offer window is refused"); }
        }

        private class StagingEnvironment : IEnvironmentProvider
        {
            public ApplicationEnvironment GetEnvironment() => ApplicationEnvironment.Staging;
        }
    }
}

using System;
using System.Linq;
using System.Threading;
using Analytics.Events.FVC;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using Monetization.Packs;
using Monetization.Services;
using Monetization.Services.KeyAutoActivation;
using Monetization.Services.ReactivateKey;
using Monetization.Services.TextProviders;
using Monetization.ViewModels;
using VideoConverter.Tests.Helpers;
using Xunit;

namespace VideoConverter.Tests.Monetization
{
    public class KeyActivationTests
    {
        private class FixedHash : IHashCalculator
        {
            public Guid GetHash() => Guid.Empty;
        }

        [Fact]
        public void Activate_WithAKeyTheLicenceServerRefuses_StoresNothingAndStaysUninstalled()
        {
            using (var server = new LocalHttpServer(r => (200, "{\"IsKeyValid\":false}")))
            {
                var storage = new MemoryLicenseStorage();
                var checker = new LicenseChecker("megapack", new WebClient(), new FixedHash(), new Uri(server.Address));
                var pack = new MegaPack(storage, checker);
                var activated = false;
                pack.Activated += p => activated = true;

                pack.Activate("AAAA-BBBB-CCCC");

                Assert.Contains(server.Requests, r => r.Url.Contains("AAAA-BBBB-CCCC"));
                Assert.Null(storage.Key);
                Assert.False(pack.IsInstalled);
                Assert.False(activated);
            }
        }

        [Fact]
        public void EnterKey_ShowsTheTextOfEachRefusal()
        {
            var texts = new KeyValidationTextProvider("valid");
            var model = new EnterKeyViewModel(texts) { IsVisible = true, Key = "KEY" };

            model.KeyValidationResult = new KeyValidationResult { Key = "KEY", IsKeyValid = true, IsKeyExpired = true };
            Assert.Equal(texts.KeyHasExpiredText, model.Text);
            model.KeyValidationResult = new KeyValidationResult { Key = "KEY", IsKeyBlackListed = true };
            Assert.Equal(texts.IllegalKeyText, model.Text);
            model.KeyValidationResult = new KeyValidationResult { Key = "KEY", IsKeyValid = true, IsKeyActivatedOnOtherPc = true };
            Assert.Equal(texts.HasAlreadyBeenActivatedText, model.Text);
            model.KeyValidationResult = new KeyValidationResult { Key = "KEY", IsMail = true };
            Assert.Equal(texts.KeyInstructionsText, model.Text);
            Assert.Equal("KeyHasExpiredText", texts.KeyHasExpiredText);
        }

        [Fact]
        public void Reactivation_ReportsTheServersRefusal()
        {
            using (var server = new LocalHttpServer(r => (200, "{\"IsSuccess\":false,\"DaysBeforeNextActivation\":3}")))
            {
                var dialogs = new RecordingDialogs();
                var analytics = new RecordingAnalytics();
                var texts = new ReactivateKeyTextProvider();
                var service = new ReactivateKeyService(dialogs, new ReactivateKeyApi(new LocalWebClient(server.Port), new ProductionEnvironment()),
                    new FixedHash(), texts, analytics);

                Assert.False(service.TryReactivateKey("AAAA-BBBB-CCCC"));

                Assert.Contains("/Reactivation/reactivate.php?key=AAAA-BBBB-CCCC", server.Requests.Single().Url);
                Assert.Equal(new[] { texts.ReactivationFailedTitleText }, dialogs.Captions);
                Assert.IsType<ReactivateKeyFailedEvent>(analytics.Events.Single());
            }
        }

        [Fact]
        public void AutomaticKeyReceipt_GivesUpAfterItsTime()
        {
            using (var server = new LocalHttpServer(r => (404, string.Empty)))
            {
                var service = new AutoActivationService(new LicenseKeyReceiver(new ProductionEnvironment(), new LocalHostHandler(server.Port)));
                var failed = new ManualResetEventSlim();
                service.KeyReceived += k => Assert.Fail("no key is ever ready here");
                service.KeyReceiveFailed += failed.Set;

                service.StartTryingToReceiveKey(Guid.NewGuid());
                service.StopTryingToReceiveKeyAfter(TimeSpan.FromSeconds(4));

                Assert.True(failed.Wait(TimeSpan.FromSeconds(15)));
                Assert.Null(service.Key);
                Assert.False(service.IsRunning);
                Assert.Contains(server.Requests, r => r.Url.Contains("/api/v1/ReadyKeys?paramId="));
            }
        }
    }
}

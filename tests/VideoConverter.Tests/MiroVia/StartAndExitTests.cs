using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Common;
using Common.Tools;
using Regedit = Common.Tools.Regedit;
using Microsoft.Win32;
using Monetization.Packs;
using Monetization.Payments;
using Monetization.ViewModels;
using Monetization.Wizards.Mega;
using NLog;
using NLog.Config;
using NLog.Targets;
using SplitTesting;
using SplitTesting.Tests;
using VideoConverter.Tests.Helpers;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    /// <summary>
    /// The start as App composes it (AppServices over the test's key), its statistics, the gift it takes, the Mega Pack's PayPal offers and its exit;
    /// every server is a stand-in on 127.0.0.1 reached as the framework's proxy.
    /// </summary>
    [Collection("Serial")]
    public class StartAndExitTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.StartAndExit." + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            SplitTests.Clear();
            Registry.CurrentUser.DeleteSubKeyTree(_path, false);
        }

        /// <summary>
        /// A session started with statistics on, every server a stand-in answering 200 (Mono's HttpClient takes its proxy from http_proxy and
        /// https_proxy when it sends); the session gets the start's services and the stand-in's requests.
        /// </summary>
        private void WithStatistics(Action<AppServices, Func<string, LocalHttpServer.Request[]>> session)
        {
            new ApplicationSettings(new Regedit(_path)) { IsStatisticsInstalled = true };
            var variables = new[] { "http_proxy", "https_proxy" };
            var old = variables.Select(Environment.GetEnvironmentVariable).ToArray();
            using (var server = new LocalHttpServer(request => (200, "")))
            using (server.AsDefaultProxy())
            {
                try
                {
                    foreach (var variable in variables)
                        Environment.SetEnvironmentVariable(variable, server.Address);
                    session(new AppServices(new Regedit(_path)), url => { lock (server.Requests) return server.Requests.Where(r => r.Url.StartsWith(url)).ToArray(); });
                }
                finally
                {
                    for (var i = 0; i < variables.Length; i++)
                        Environment.SetEnvironmentVariable(variables[i], old[i]);
                }
            }
        }

        [Fact]
        public void WithStatisticsOnTheFeedbackPopupIsRatedAndClosedAndItsEventsGoToTheFeedbackCollector()
        {
            WithStatistics((services, requests) =>
            {
                var feedback = services.CreateFeedback(new RecordingNavigator());

                feedback.WindowLoadedCommand.Execute(null);
                feedback.Rate = 4;
                feedback.SendFeedbackCommand.Execute(null);
                feedback.CloseCommand.Execute(null);

                Assert.Equal(1, services.Options.FeedbackAlreadyShownTimes);
                Assert.Single(requests("http://feedback.example/feedback.php"));
                var hits = requests("http://www.google-analytics.com/collect").Select(r => r.Body).ToArray();
                Assert.Equal(3, hits.Length);
                Assert.Contains("ec=Feedback&ea=FVC_FeedbackShowBanner", hits[0]);
                Assert.Contains("ec=Feedback&ea=FVC_SendFeedback&el=4", hits[1]);
                Assert.Contains("ec=Feedback&ea=FVC_FeedbackCloseBanner", hits[2]);
            });
        }

        /// <summary>The funnel server's https address is reached through the proxy as a tunnel, which the stand-in does not open.</summary>
        [Fact]
        public void WithStatisticsOnTheExitSendsTheFunnelAtOnce()
        {
            WithStatistics((services, requests) =>
            {
                Assert.Empty(requests("funnels.example:443"));

                services.Shutdown();

                Assert.Equal("CONNECT", Assert.Single(requests("funnels.example:443")).Method);
            });
        }

        [Fact]
        public void EachMegaPackOfferAndTheDiscountOpenTheirPayPalPage()
        {
            using (var proxy = new LocalHttpServer(r => (502, string.Empty)))
            using (proxy.AsDefaultProxy())
            {
                var services = new AppServices(new Regedit(_path));
                var executor = new PageKeepingExecutor();
                var navigator = new RecordingNavigator();
                services.CreateSellingWizards(navigator, executor);
                services.MegaPackSellingWizardFactory.CreateInstance(MegaPackPurchaseFormSource.HelpMenu).Start();
                var wizard = Assert.IsAssignableFrom<IPackStateViewModel>(Assert.Single(navigator.Shown));

                foreach (var offer in new[] { OfferType.Weekly, OfferType.Monthly, OfferType.Yearly, OfferType.LifeTime })
                {
                    wizard.OfferViewModel.SelectedOfferType = offer;
                    wizard.OfferViewModel.PayPalCommand.Execute(null);
                    wizard.EnterKeyViewModel.GetKeyCommand.Execute(null);
                }
                wizard.CloseCommand.Execute(null);
                wizard.DiscountOfferViewModel.PayPalCommand.Execute(null);
                wizard.CloseCommand.Execute(null);

                Assert.All(executor.Opened, page => Assert.StartsWith("https://www.paypal.com/cgi-bin/webscr?cmd=_xclick&", page));
                var middle = ImprovedOffers.IsEnabled ? "FVC_MEGA_PACK_MONTHLY_PURE" : "FVC_MEGA_PACK_MONTHLY";
                Assert.Equal(new[] { "FVC_MEGA_PACK_TRIAL_IN_MEGA_ONLY", middle, middle, "DRAVOTO_MEGA_PACK", "MEGA_PACK_EVERYWHERE" }.Select(product => "<PAYPAL_PRODUCT_ID_" + product + ">"),
                    executor.Opened.Select(page => Uri.UnescapeDataString(Regex.Match(page, "&product=([^&]*)").Groups[1].Value)));
            }
        }

        [Fact]
        public void StartedFromTheGiftPopupWithNoGiftServer_TheStartGoesOnWithoutTheGiftAndLogsTheFailure()
        {
            var giftExperiment = new Regedit(_path + @"\Content");
            giftExperiment.SetValue("gift", "With_Gift");
            var log = new MemoryTarget { Layout = "${logger}|${message}" };
            SimpleConfigurator.ConfigureForTargetLogging(log, LogLevel.Warn);
            using (var proxy = new LocalHttpServer(r => (504, "")))
            using (proxy.AsDefaultProxy())
            {
                try
                {
                    var services = new AppServices(new Regedit(_path));

                    Assert.False(services.TakeGift(new[] { "--GiftFeature", "--WithGift" }, giftExperiment));

                    Assert.Equal(string.Empty, services.Options.WebPackLicenseKey);
                    Assert.Contains("VideoConverter.AppServices|Gift server did not answer", log.Logs);
                }
                finally
                {
                    LogManager.Configuration = null;
                }
            }
        }

        /// <summary>
        /// Runs the wizard's steps at once, as App's executor does on the UI thread; a payment page is kept instead of opened (no browser here).
        /// </summary>
        private class PageKeepingExecutor : IExecutor
        {
            public readonly List<string> Opened = new List<string>();

            public void Execute(Action action)
            {
                var page = action.Target?.GetType().GetField("paymentLink");
                if (page == null)
                    action();
                else
                    Opened.Add((string)page.GetValue(action.Target));
            }

            public void Execute(Action<object> action, object parameter) => action(parameter);
        }
    }
}

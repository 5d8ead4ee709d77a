using System;
using System.Net.Http;
using Analytics;
using Analytics.Events.FVC;
using Analytics.Funnels;
using Analytics.Google;
using Analytics.UserBehaviour;
using VideoConverter.Tests.Helpers;
using Xunit;
using AnalyticsService = global::Analytics.Analytics;

namespace VideoConverter.Tests.Analytics
{
    public class AnalyticsTests
    {
        /// <summary>Goes straight to the local server, whatever proxy another test sets.</summary>
        private static HttpClient Direct() => new HttpClient(new HttpClientHandler { UseProxy = false });

        private static (AnalyticsService, GoogleAnalyticsSender) Create(LocalHttpServer server, bool userHasBlockedSending)
        {
            var sender = new GoogleAnalyticsSender(Direct(), "client", null, server.Address + "collect");
            return (new AnalyticsService(userHasBlockedSending, new IAnalyticsSender[] { sender }, new ElapsedTimer()), sender);
        }

        [Fact]
        public void HandledEventIsPostedByTheSenderThatMapsIt()
        {
            using (var server = new LocalHttpServer(r => (200, "")))
            {
                var (analytics, sender) = Create(server, false);

                analytics.HandleEvent(new DonateClickedEvent());
                sender.HandleApplicationShutdown();

                var request = Assert.Single(server.Requests);
                Assert.Equal("POST", request.Method);
                Assert.Contains("ec=Donate", request.Body);
                Assert.Contains("ea=donate_clicked", request.Body);
                Assert.Contains("cid=client", request.Body);
            }
        }

        [Fact]
        public void EventNoSenderMapsThrows()
        {
            using (var server = new LocalHttpServer(r => (200, "")))
            {
                var (analytics, _) = Create(server, false);

                var error = Assert.Throws<ArgumentException>(() => analytics.HandleEvent(new FvcOpenedEvent()));
                Assert.Contains(typeof(FvcOpenedEvent).FullName, error.Message);
            }
        }

        [Fact]
        public void OptedOutUserSendsNothing()
        {
            using (var server = new LocalHttpServer(r => (200, "")))
            {
                var (analytics, sender) = Create(server, true);

                analytics.HandleEvent(new DonateClickedEvent());
                analytics.HandleEvent(new FvcOpenedEvent());
                sender.HandleApplicationShutdown();

                Assert.Empty(server.Requests);
            }
        }

        [Fact]
        public void FunnelRecordsAreCollectedUntilOneMustGoRightNow()
        {
            using (var server = new LocalHttpServer(r => (200, "")))
            {
                var httpSender = new AccumulativeHttpSender(Direct(), new Uri(server.Address + "funnel"), 10);
                var analytics = new AnalyticsService(false,
                    new IAnalyticsSender[] { new FunnelEventSender(httpSender, "user", "session", "fvc") }, new ElapsedTimer());

                analytics.HandleEvent(new FormatPropertiesWindowShownEvent("mp4"));
                Assert.Empty(server.Requests);

                analytics.HandleEvent(new global::Analytics.Events.Common.CloseApplicationEvent());

                var body = Assert.Single(server.Requests).Body;
                Assert.True(body.IndexOf("FormatPropertiesWindow", StringComparison.Ordinal) < body.IndexOf("Close Application", StringComparison.Ordinal));
                Assert.Contains("\"Format\":\"mp4\"", body);
            }
        }
    }
}

using System;
using System.Linq;
using GAnalytics;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters.AppTracking;
using GAnalytics.Parameters.Events;
using VideoConverter.Tests.Helpers;
using Xunit;

namespace VideoConverter.Tests.GAnalytics
{
    [Collection("Serial")]
    public class GAnalyticsTests
    {
        [Fact]
        public void AsyncCollectorPostsQueuedHitsInOrder()
        {
            using (var server = new LocalHttpServer(r => (200, "")))
            using (server.AsDefaultProxy())
            {
                var collector = new GAnalyticsAsyncCollector(new GAnalyticsCollector("UA-12345-1", "client"), new WorkingQueue());

                collector.Send(new EventHit("Sales Pipeline", "first"));
                collector.Send(new EventHit("Sales Pipeline", "second"));
                collector.Send(new EventHit("Sales Pipeline", "third"));
                collector.WaitWorkCompleted();

                // Other tests' hits may pass through the proxy meanwhile: only this collector's count.
                var hits = server.Requests.Where(r => r.Body.Contains("tid=UA-12345-1&cid=client")).ToList();
                Assert.All(hits, r => Assert.EndsWith("/collect", r.Url));
                Assert.Equal(new[] { "first", "second", "third" },
                    hits.Select(r => r.Body.Split('&').Single(p => p.StartsWith("ea=")).Substring(3)));
                Assert.StartsWith("v=1&tid=UA-12345-1&cid=client", hits[0].Body);
            }
        }

        [Theory]
        [InlineData("1x2x3x4")]
        [InlineData("1.2.3.4444444444444444444444444444444444444444444444444444444444444444444444444444444444444444444444444")]
        public void AppVersionRejectsAnInvalidVersion(string version)
        {
            var error = Assert.Throws<TypeInitializationException>(() => new AppVersion(version));
            Assert.IsType<ArgumentException>(error.InnerException);
        }

        [Fact]
        public void AppVersionAcceptsAFourPartVersion()
        {
            Assert.Equal("av=1.2.3.4", new AppVersion(new Version(1, 2, 3, 4)).GetEscapedString());
        }
    }
}

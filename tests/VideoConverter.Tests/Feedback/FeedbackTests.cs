using System;
using System.Collections.Generic;
using Analytics;
using Analytics.Events.FVC;
using Common.Interfaces;
using Common.Tools;
using ConverterCommon.Models;
using Feedback.Models;
using Feedback.Services;
using Microsoft.Win32;
using VideoConverter.Tests.Helpers;
using Xunit;

namespace VideoConverter.Tests.Feedback
{
    [Collection("Serial")]
    public class FeedbackTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.Feedback." + Guid.NewGuid().ToString("N");
        private readonly Regedit _regedit;
        private readonly Options _options;
        private readonly RecordingAnalytics _analytics = new RecordingAnalytics();
        private readonly Guid _guid = Guid.NewGuid();

        public FeedbackTests()
        {
            _regedit = new Regedit(_path);
            _regedit.SetValue("EnvironmentName", "Staging");
            _options = new Options(_regedit);
        }

        public void Dispose() => Registry.CurrentUser.DeleteSubKeyTree(_path, false);

        private FeedbackModel Model()
        {
            var builder = new FeedbackMessageBuilder(_guid, "MiroVia", "1.2.3", new Dictionary<string, string> { { "gift", "With_Gift" } });
            return new FeedbackModel(new WebClient(), _options, builder, _analytics, new EnvironmentProvider(_regedit));
        }

        [Fact]
        public void FeedbackIsPostedAsJsonToTheEnvironmentsServer()
        {
            using (var server = new LocalHttpServer(request => (200, "ok")))
            using (server.AsDefaultProxy())
            {
                Model().SendFeedback(4, "Nice, \"fast\"");

                var request = Assert.Single(server.Requests);
                Assert.Equal("POST", request.Method);
                Assert.Equal("http://staging-feedback.example/feedback.php", request.Url);
                Assert.Equal("{\"guid\":\"" + _guid + "\",\"rate\":4,\"comment\":\"Nice, \\\"fast\\\"\",\"app\":\"MiroVia\",\"version\":\"1.2.3\",\"experiments\":{\"gift\":\"With_Gift\"}}",
                    request.Body);
                Assert.Equal(4, Assert.IsType<FeedbackSentEvent>(Assert.Single(_analytics.Events)).Rate);
            }
        }

        [Fact]
        public void FailedPostIsSwallowedAndNotCountedAsSent()
        {
            using (var server = new LocalHttpServer(request => (500, "error")))
            using (server.AsDefaultProxy())
                Model().SendFeedback(5, string.Empty);

            Assert.Empty(_analytics.Events);
        }

        [Fact]
        public void EachShownPopupIsCounted()
        {
            var model = Model();
            model.OnPopupShown();
            model.OnPopupShown();

            Assert.Equal(2, _options.FeedbackAlreadyShownTimes);
            Assert.Equal(2, _analytics.Events.Count);
            Assert.All(_analytics.Events, e => Assert.IsType<FeedbackBannerShownEvent>(e));
        }

        [Fact]
        public void ConfigEnablesFeedbackOnlyWithEnabledTrue()
        {
            Assert.True(new FeedbackConfigProvider("{\"Enabled\":true}").IsFeedbackEnabled);
            Assert.False(new FeedbackConfigProvider("{\"Enabled\":false}").IsFeedbackEnabled);
            Assert.False(new FeedbackConfigProvider("{\"Other\":true}").IsFeedbackEnabled);
            Assert.False(new FeedbackConfigProvider("null").IsFeedbackEnabled);
        }

        private class RecordingAnalytics : IAnalytics
        {
            public List<IEvent> Events { get; } = new List<IEvent>();

            public void HandleEvent(IEvent @event) => Events.Add(@event);

            public long GetElapsedMillis() => 0;
        }
    }
}

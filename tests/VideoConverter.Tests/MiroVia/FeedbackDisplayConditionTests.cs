using System;
using Common.Tools;
using ConverterCommon.Models;
using Feedback.Services;
using Microsoft.Win32;
using VideoConverter.Models;
using VideoConverter.Services;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class FeedbackDisplayConditionTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.MiroVia." + Guid.NewGuid().ToString("N");
        private readonly Regedit _regedit;
        private readonly Options _options;

        public FeedbackDisplayConditionTests()
        {
            _regedit = new Regedit(_path);
            _options = new Options(_regedit);
        }

        public void Dispose() => Registry.CurrentUser.DeleteSubKeyTree(_path, false);

        private FeedbackDisplayCondition Condition(string configJson, string version = "2.0")
        {
            return new FeedbackDisplayCondition(new FirstLaunchAfterUpdateDetector(_regedit, version), _options, new FeedbackConfigProvider(configJson));
        }

        [Fact]
        public void FeedbackIsAskedOnceAfterAConversionStarted()
        {
            var condition = Condition("{\"Enabled\":true}");
            Assert.False(condition.IsNeedToShow());

            condition.HandleConversionStarted();
            Assert.True(condition.IsNeedToShow());

            _options.FeedbackAlreadyShownTimes = 1;
            Assert.False(condition.IsNeedToShow());
        }

        [Fact]
        public void DisabledFeedbackIsNeverAsked()
        {
            var condition = Condition("{\"Enabled\":false}");
            condition.HandleConversionStarted();
            Assert.False(condition.IsNeedToShow());
        }

        [Fact]
        public void AnUpdateLetsFeedbackBeAskedAgain()
        {
            _options.FeedbackAlreadyShownTimes = 1;
            Condition("{\"Enabled\":true}", "1.0");
            Assert.Equal(1, _options.FeedbackAlreadyShownTimes);

            Condition("{\"Enabled\":true}", "1.0");
            Assert.Equal(1, _options.FeedbackAlreadyShownTimes);

            var condition = Condition("{\"Enabled\":true}", "2.0");
            condition.HandleConversionStarted();
            Assert.Equal(0, _options.FeedbackAlreadyShownTimes);
            Assert.True(condition.IsNeedToShow());
        }
    }
}

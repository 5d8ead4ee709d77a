using System;
using Common.Features;
using Common.Tools;
using Microsoft.Win32;
using VideoConverter.Features;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class FeaturesTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.MiroVia." + Guid.NewGuid().ToString("N");
        private readonly Regedit _regedit;

        public FeaturesTests()
        {
            _regedit = new Regedit(_path);
        }

        public void Dispose() => Registry.CurrentUser.DeleteSubKeyTree(_path, false);

        private class ActivationDate : IBusinessFeatureActivationDateProvider
        {
            public DateTime DateWhenFeatureWasActivated { get; } = new DateTime(2016, 4, 1);
        }

        [Theory]
        [InlineData("03/31/2016 23:59:59", false)]
        [InlineData("04/01/2016 00:00:00", true)]
        [InlineData("05/01/2016", true)]
        public void BrandingAppliesToInstallationsFromTheActivationDateOn(string installed, bool applicable)
        {
            _regedit.SetValue("InstallationTimeStamp", installed);

            Assert.Equal(applicable, new VideoBrandingFeature(_regedit, new ActivationDate()).IsApplicable());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("not a date")]
        public void MissingOrBrokenInstallationDateLeavesTheFeatureOff(string installed)
        {
            if (installed != null)
                _regedit.SetValue("InstallationTimeStamp", installed);

            Assert.False(new VideoBrandingFeature(_regedit, new ActivationDate()).IsApplicable());
            Assert.False(new TimeBasedBusinessFeatureBase(_regedit, new ActivationDate()).IsApplicable());
        }
    }
}

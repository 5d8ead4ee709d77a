using System;
using Common.Tools;
using ConverterCommon.Models.ConvertSettings;
using Microsoft.Win32;
using VideoConverter.Models;
using Xunit;
using Sizes = VideoConverter.Models.DiscSettings.DiscSizes;
using Q = VideoConverter.Models.DiscSettings.DiscQualities;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class DiscSettingsTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.MiroVia." + Guid.NewGuid().ToString("N");
        private readonly Regedit _regedit;

        public DiscSettingsTests()
        {
            _regedit = new Regedit(_path);
            SettingsBase.Regedit = _regedit;
        }

        public void Dispose() => Registry.CurrentUser.DeleteSubKeyTree(_path, false);

        [Theory]
        [InlineData(Sizes.DVDMini, 1.0, Q.Good)]
        [InlineData(Sizes.DVDMini, 2.0, Q.Econom)]
        [InlineData(Sizes.DVDStandard, 4.0, Q.Good)]
        [InlineData(Sizes.DVDStandard, 12.0, Q.Bad)]
        [InlineData(Sizes.DVDStandard, 20.0, Q.CanNotWrite)]
        [InlineData(Sizes.DVDDoubleLayer, 12.0, Q.Econom)]
        [InlineData(Sizes.BDStandard, 1.0, Q.CanNotWrite)]
        public void DvdQualityFollowsTheLengthThatFitsTheDisc(Sizes size, double hours, Q quality)
        {
            Assert.Equal(quality, DVDSettings.CalculateDVDQuality(TimeSpan.FromHours(hours), size));
        }

        [Theory]
        [InlineData(Sizes.BDStandard, 20e9, Q.Good)]
        [InlineData(Sizes.BDStandard, 30e9, Q.Econom)]
        [InlineData(Sizes.BDStandard, 60e9, Q.Bad)]
        [InlineData(Sizes.BDDoubleLayer, 60e9, Q.Econom)]
        [InlineData(Sizes.BDDoubleLayer, 200e9, Q.CanNotWrite)]
        [InlineData(Sizes.DVDStandard, 1e9, Q.CanNotWrite)]
        public void BdQualityFollowsTheBytesThatFitTheDisc(Sizes size, double bytes, Q quality)
        {
            Assert.Equal(quality, BDSettings.CalculateQuality(size, (long)bytes));
        }

        [Fact]
        public void WithoutAnOpticalDriveNoDriveIsOfferedAndTheStoredOneIsKept()
        {
            _regedit.Open(true);
            _regedit.SetValue(BDSettings.DriveString, "E:");
            _regedit.SetValue(DVDSettings.DriveString, "F:");
            _regedit.Close();

            var bd = new BDSettings();
            var dvd = new DVDSettings();
            GC.SuppressFinalize(bd);
            GC.SuppressFinalize(dvd);
            bd.FillDrives();
            dvd.FillDrives();

            Assert.Empty(bd.Drives);
            Assert.Empty(dvd.Drives);
            Assert.Equal("E:", bd.CurrentDrive);
            Assert.Equal("F:", dvd.CurrentDrive);
            Assert.Equal(DVDMenuTemplateType.No, Assert.Single(dvd.MenuTemplateList).Type);
        }
    }
}

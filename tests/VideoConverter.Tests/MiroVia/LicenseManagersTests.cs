using System;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using ConverterCommon.Models;
using Microsoft.Win32;
using VideoConverter.Tools.LicenseManagers;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class LicenseManagersTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.MiroVia." + Guid.NewGuid().ToString("N");
        private readonly Regedit _regedit;
        private readonly Options _options;
        private readonly LicenseServer.LicenseServer _server = new LicenseServer.LicenseServer();

        public LicenseManagersTests()
        {
            _regedit = new Regedit(_path);
            _options = new Options(_regedit);
        }

        public void Dispose()
        {
            _server.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(_path, false);
        }

        private LicenseChecker Checker(string product)
        {
            return new LicenseChecker(product, new WebClient(), new SoftwareHashCalculator(), _server.Address);
        }

        [Fact]
        public void RefusedGoldPackKeyTurnsThePackOff()
        {
            _options.LicenseKey = "AAAA-BBBB-CCCC-DDDD";
            _options.GoldPackActivated = true;
            var manager = new GoldPackLicenseManager(_options, Checker("GoldPack"));
            var updates = 0;
            manager.LicenseUpdated += (s, e) => updates++;

            Assert.False(manager.EnsureLicenseIsValid());
            Assert.False(_options.GoldPackActivated);
            Assert.Equal("AAAA-BBBB-CCCC-DDDD", manager.Key);
            Assert.Equal(1, updates);
        }

        [Fact]
        public void SuperSpeedPackStaysOnThroughTheGoldPackWhenItsOwnKeyIsRefused()
        {
            _options.SuperSpeedPackLicenseKey = "AAAA-BBBB-CCCC-DDDD";
            var manager = new SuperSpeedPackLicenseManager(_options, Checker("SuperSpeedPack"));
            Assert.False(manager.EnsureLicenseIsValid());
            Assert.False(_options.SuperSpeedPackActivated);

            _options.GoldPackActivated = true;
            manager.UpdateLicense();
            Assert.True(manager.EnsureLicenseIsValid());
            Assert.True(_options.SuperSpeedPackActivated);
            Assert.False(manager.IsLicenseKeyValid);
        }

        [Fact]
        public void RemovedLicenceKeyIsReplacedAndSaved()
        {
            _options.RemoveBrandingLicenseKey = "AAAA-BBBB-CCCC-DDDD";
            new RemoveBrandingLicenseManager(_options, Checker("RemoveBranding")).RemoveLicense();

            Assert.Matches("^[0-9A-F]{32}$", _options.RemoveBrandingLicenseKey);
            Assert.Equal(_options.RemoveBrandingLicenseKey, new Options(_regedit).RemoveBrandingLicenseKey);
        }
    }
}

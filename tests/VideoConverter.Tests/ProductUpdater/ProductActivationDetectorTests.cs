using System;
using Common.Tools;
using Microsoft.Win32;
using ProductUpdater.Model;
using ProductUpdater.Tools;
using Xunit;

namespace VideoConverter.Tests.ProductUpdater
{
    [Collection("Serial")]
    public class ProductActivationDetectorTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.Activation." + Guid.NewGuid().ToString("N");
        private readonly Regedit _regedit;

        public ProductActivationDetectorTests()
        {
            _regedit = new Regedit(_path);
        }

        public void Dispose() => Registry.CurrentUser.DeleteSubKeyTree(_path, false);

        [Fact]
        public void FvcDetectorNeedsOneListedPackKeySetToOne()
        {
            var detector = new FvcProductActivationDetector(_regedit, new[] { "GoldPackActivated", "WebPackActivated" }, new Peephole());
            Assert.False(detector.UserHasActivatedProducts());

            _regedit.SetValue("WebPackActivated", 0);
            _regedit.SetValue("OtherPackActivated", 1);
            Assert.False(detector.UserHasActivatedProducts());

            _regedit.SetValue("WebPackActivated", 1);
            Assert.True(detector.UserHasActivatedProducts());
            Assert.False(new FvcProductActivationDetector(_regedit, new string[0], new Peephole()).UserHasActivatedProducts());
        }

        [Fact]
        public void FvdDetectorReadsTheEncodedPremiumStateOrSuperSaleKey()
        {
            var detector = new FvdProductActivationDetector(_regedit, new Peephole());
            Assert.False(detector.UserHasActivatedProducts());

            _regedit.SetValue("PremiumPackActivated", DataProtection.EncodeString("false"));
            _regedit.SetValue("SuperSalePackLicenseKey", "not encoded");
            Assert.False(detector.UserHasActivatedProducts());

            _regedit.SetValue("PremiumPackActivated", DataProtection.EncodeString("True"));
            Assert.True(detector.UserHasActivatedProducts());

            _regedit.SetValue("PremiumPackActivated", DataProtection.EncodeString("false"));
            _regedit.SetValue("SuperSalePackLicenseKey", DataProtection.EncodeString("SUPER-1"));
            Assert.True(detector.UserHasActivatedProducts());
        }
    }
}

using System;
using IPAddress = System.Net.IPAddress;
using IPEndPoint = System.Net.IPEndPoint;
using System.Net.Sockets;
using Common.Interfaces;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using Xunit;

namespace VideoConverter.Tests.QuavaLia
{
    public class LicenseTests
    {
        private sealed class TestLicenseManager : LicenseManagerBase
        {
            public TestLicenseManager(ILicenseChecker checker) : base(checker)
            {
            }

            public int Updates { get; private set; }

            public override bool EnsureLicenseIsValid()
            {
                if (!IsInitialized)
                    UpdateLicense();
                return IsLicenseKeyValid;
            }

            public override void RemoveLicense()
            {
            }

            protected override string GetLicenseKey() => "AAAA-BBBB-CCCC-DDDD";

            protected override void UpdateLicenseInternal()
            {
                Updates++;
                OnLicenseUpdated();
            }
        }

        [Fact]
        public void TheLicenceServerRefusesAKey()
        {
            using (var server = new LicenseServer.LicenseServer())
            {
                var checker = new LicenseChecker("GoldPack", new WebClient(), new SoftwareHashCalculator(), server.Address);
                var invalid = 0;
                checker.LicenseInvalid += (s, e) => invalid++;

                var result = checker.CheckKey("AAAA-BBBB-CCCC-DDDD");
                Assert.False(result.IsKeyValid);
                Assert.False(result.CanAcceptKey);
                Assert.Equal("AAAA-BBBB-CCCC-DDDD", result.Key);
                Assert.Equal(1, invalid);

                checker.CheckKey("AAAA-BBBB-CCCC-DDDD", true);
                Assert.Equal(1, invalid);

                var manager = new TestLicenseManager(checker);
                var updated = 0;
                manager.LicenseUpdated += (s, e) => updated++;
                Assert.False(manager.EnsureLicenseIsValid());
                Assert.True(manager.IsInitialized);
                Assert.Equal("AAAA-BBBB-CCCC-DDDD", manager.Key);
                Assert.Equal(1, updated);
            }
        }

        [Fact]
        public void NoAnswerLeavesTheKeyUnconfirmedWithoutRefusingIt()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var checker = new LicenseChecker("GoldPack", new WebClient(), new SoftwareHashCalculator(), new Uri("http://127.0.0.1:" + port + "/"));
            var invalid = 0;
            checker.LicenseInvalid += (s, e) => invalid++;

            Assert.False(checker.CheckKey("AAAA-BBBB-CCCC-DDDD").IsKeyValid);
            Assert.False(checker.CheckKey(string.Empty).IsKeyValid);
            Assert.Equal(0, invalid);
        }
    }
}

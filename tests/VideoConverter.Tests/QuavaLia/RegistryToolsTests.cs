using System;
using Common.Tools;
using Common.Tools.PaymentLinkExperiments;
using Microsoft.Win32;
using Xunit;

namespace VideoConverter.Tests.QuavaLia
{
    [Collection("Serial")]
    public class RegistryToolsTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.Common." + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(_path, false);
        }

        [Fact]
        public void SessionWritesAreReadBackAndDeleted()
        {
            var regedit = new Regedit(Hive.CurrentUser, _path);
            using (var session = regedit.OpenSession())
            {
                session.SetValue("Count", 3);
                session.SetValue("Name", "abc");
                session.SetValue("Flag", true);
            }

            using (var session = regedit.OpenReadonlySession())
            {
                Assert.True(session.KeyExists("Count"));
                Assert.False(session.KeyExists("Missing"));
                Assert.Equal(3, session.GetValue("Count", 0));
                Assert.Equal("abc", session.GetValue("Name", string.Empty));
                Assert.True(session.GetValue("Flag", false));
                Assert.Equal(7, session.GetValue("Missing", 7));
            }

            regedit.DeleteValue("Count");
            Assert.False(regedit.KeyExists("Count"));
            Assert.True(regedit.KeyExists("Name"));
        }

        [Fact]
        public void PaymentLinkExperimentVariantsAreKeptPerProduct()
        {
            var regedit = new Regedit(_path);
            var storage = new PaymentLinkExperimentsStorage(regedit);
            Assert.False(storage.Contains("megapack"));

            storage.SaveExperiment("megapack", "B");
            Assert.True(storage.Contains("megapack"));
            Assert.Equal("B", storage.GetExperimentValue("megapack"));
            using (var session = regedit.OpenReadonlySession())
            {
                Assert.Equal(new[] { "megapack" }, session.GetAllValues());
            }
        }

        [Fact]
        public void EnvironmentComesFromTheRegistryValue()
        {
            var regedit = new Regedit(_path);
            var provider = new EnvironmentProvider(regedit);
            Assert.Equal(ApplicationEnvironment.Production, provider.GetEnvironment());

            regedit.SetValue("EnvironmentName", "Staging");
            Assert.Equal(ApplicationEnvironment.Staging, provider.GetEnvironment());

            regedit.SetValue("EnvironmentName", "Nowhere");
            Assert.Throws<FormatException>(() => provider.GetEnvironment());
        }

        [Fact]
        public void DataProtectionRoundTripsAndRejectsForeignText()
        {
            var encoded = DataProtection.EncodeString("ABCD-1234");
            Assert.NotEqual("ABCD-1234", encoded);
            Assert.Equal("ABCD-1234", DataProtection.DecodeString(encoded));

            Assert.Equal(string.Empty, DataProtection.DecodeString("bm90IHByb3RlY3RlZA=="));
            Assert.ThrowsAny<Exception>(() => DataProtection.DecodeString("bm90IHByb3RlY3RlZA==", DataProtection.Scope.CurrentUser, true));
        }
    }
}

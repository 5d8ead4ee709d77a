using System;
using System.Linq;
using Common.Tools;
using Common.Tools.Web;
using ElnoRia;
using Microsoft.Win32;
using ProductUpdater.Model;
using Xunit;

namespace VideoConverter.Tests.ProductUpdater
{
    [Collection("Serial")]
    public class InstalledApplicationProviderTests : IDisposable
    {
        private const string SettingsPath = @"Software\VideoConverter.Tests.ProductUpdater";
        private readonly bool _dravotoKeyExisted = Registry.LocalMachine.OpenSubKey(@"Software\Dravoto") != null;
        private readonly string _existingFile = typeof(InstalledApplicationProviderTests).Assembly.Location;

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(SettingsPath, false);
            if (!_dravotoKeyExisted)
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\Dravoto", false);
        }

        private static void Install(string name, string appPath = null)
        {
            if (appPath == null)
                Registry.LocalMachine.CreateSubKey(@"Software\Dravoto\" + name).Close();
            else
                using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Dravoto\AppPaths"))
                    key.SetValue(name, appPath);
        }

        private static InstalledApplicationProvider Provider() =>
            new InstalledApplicationProvider(new EnvironmentProvider(new Regedit(SettingsPath)), new HttpClientWrapper());

        private static AppType[] Installed() => Provider().InstalledApplications.Select(a => a.AppType).ToArray();

        [Fact]
        public void AppsFoundThroughAppPathsAndInstallerKeys()
        {
            Assert.False(_dravotoKeyExisted, "the Mono registry already holds Software\\Dravoto");
            Assert.Empty(Installed());

            Install("DravotoVideoConverter", _existingFile);
            Install("Foundling", "/no/such/file.exe");
            Install("DravotoAudioConverter");

            Assert.Equal(new[] { AppType.DravotoVideoConverter, AppType.DravotoAudioConverter }, Installed());
        }

        [Fact]
        public void FoundlingOverridesTheVideoDownloader()
        {
            Install("DravotoVideoDownloader");
            Install("Foundling", _existingFile);

            var applications = Provider().InstalledApplications.ToList();

            Assert.Equal(new[] { AppType.DravotoVideoDownloader, AppType.Foundling }, applications.Select(a => a.AppType).ToArray());
            Assert.True(applications[0].IsOverrideByOtherApplication);
            Assert.False(applications[1].IsOverrideByOtherApplication);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using Common.Tools;
using Common.Tools.Web;
using ElnoRia;
using Microsoft.Win32;
using ProductUpdater.Model;
using ProductUpdater.Services;
using VideoConverter.Tests.Helpers;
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

        /// <summary>Mono's HttpClient (the installer address's) takes its proxy from http_proxy; Mono cannot start the downloaded installer.</summary>
        [Fact]
        public void EachCheckAsksTheUpdateServer_AVersionReleasedBeforeTheSecondIsDownloaded()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Dravoto\DravotoAudioConverter"))
                key.SetValue("FileVersion", "1.0.0.0");
            var released = "1.0.0.0";
            var httpProxy = Environment.GetEnvironmentVariable("http_proxy");
            using (var server = new LocalHttpServer(r => r.Url.Contains("/update?")
                ? (200, "<UpdateInfo><AppVersion>" + released + "</AppVersion><DownloadURL>http://127.0.0.1/setup.exe</DownloadURL></UpdateInfo>")
                : (200, r.Method == "POST" ? "http://installers.example/fac.exe" : "installer")))
            using (server.AsDefaultProxy())
            {
                Environment.SetEnvironmentVariable("http_proxy", server.Address);
                try
                {
                    var check = new UpdateCheck(new EnvironmentProvider(new Regedit(SettingsPath)), new HttpClientWrapper());
                    check.Run();
                    released = "2.0.0.0";
                    Record.Exception(() => check.Run());
                }
                finally
                {
                    Environment.SetEnvironmentVariable("http_proxy", httpProxy);
                    File.Delete(Path.Combine(Path.GetTempPath(), "DravotoAudioConverterSetup.exe"));
                }

                Assert.Equal(2, server.Requests.Count(r => r.Url.Contains("/update?id=DravotoAudioConverter&")));
                Assert.Equal(new[] { "http://url-distribution.example/installer", "http://installers.example/fac.exe" },
                    server.Requests.Where(r => !r.Url.Contains("/update?")).Select(r => r.Url).ToArray());
            }
        }
    }
}

using System;
using System.Globalization;
using ElnoRia;
using VideoConverter.Tests.Helpers;
using Xunit;

namespace VideoConverter.Tests.ElnoRia
{
    [Collection("Serial")]
    public class AppUpdaterTests
    {
        private const string Manifest =
            "<UpdateInfo><AppVersion>{0}</AppVersion><DownloadURL>http://127.0.0.1/setup.exe</DownloadURL>" +
            "<ReleaseDate>01.01.2020</ReleaseDate><ChangelogURL>http://127.0.0.1/history</ChangelogURL></UpdateInfo>";

        private static UpdateStatus Check(int status, string body, Version current, out LocalHttpServer server)
        {
            server = new LocalHttpServer(request => (status, body));
            using (server.AsDefaultProxy())
                return AppUpdater.CheckForUpdate(AppType.DravotoVideoConverter, current, new CultureInfo("ja-JP"));
        }

        [Fact]
        public void NewerVersionOnServerIsReported()
        {
            var status = Check(200, string.Format(Manifest, "2.0.0"), new Version(1, 5), out var server);
            using (server)
            {
                Assert.Equal(UpdateStatus.NewVersion, status);
                Assert.Equal("2.0.0", AppUpdater.UpdateInformation.AppVersion);
                Assert.Contains("id=DravotoVideoConverter&hl=jp&v=1.5", server.Requests[0].Url);
            }
        }

        [Fact]
        public void DomainFromTheProviderIsAsked()
        {
            using (var server = new LocalHttpServer(request => (200, string.Format(Manifest, "1.0"))))
            using (server.AsDefaultProxy())
            {
                var status = AppUpdater.CheckForUpdate(AppType.DravotoVideoConverterBusiness, new Version(1, 5), new CultureInfo("en-US"), () => "updates.example");
                Assert.Equal(UpdateStatus.UpToDate, status);
                Assert.Equal("http://updates.example/update?id=DravotoVideoConverterBusiness&hl=en&v=1.5", server.Requests[0].Url);
            }
        }

        [Fact]
        public void SameVersionIsUpToDate()
        {
            var status = Check(200, string.Format(Manifest, "1.5"), new Version(1, 5), out var server);
            server.Dispose();
            Assert.Equal(UpdateStatus.UpToDate, status);
        }

        [Fact]
        public void FailedRequestOrBadManifestFails()
        {
            var status = Check(500, "oops", new Version(1, 5), out var server);
            server.Dispose();
            Assert.Equal(UpdateStatus.Failed, status);
            Assert.Same(UpdateInfo.Empty, AppUpdater.UpdateInformation);
            status = Check(200, "not xml", new Version(1, 5), out server);
            server.Dispose();
            Assert.Equal(UpdateStatus.Failed, status);
        }
    }
}

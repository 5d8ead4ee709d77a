using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.Win32;
using MigrationTool;
using MigrationTool.Analytics;
using MigrationTool.Analytics.Parameters;
using MigrationTool.Analytics.WebClient;
using MigrationTool.Environment;
using MigrationTool.Providers;
using MigrationTool.Services;
using MigrationTool.Utils;
using Xunit;

namespace VideoConverter.Tests.MigrationTool
{
    [Collection("Serial")]
    public class MigratorToolTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.Migration." + Guid.NewGuid().ToString("N");
        private readonly Regedit _regedit;
        private readonly DataProtector _protector = new DataProtector();
        private readonly Fakes _fakes = new Fakes();

        public MigratorToolTests()
        {
            _regedit = new Regedit(_path);
            _regedit.SetValue("InstallationTimeStamp", "2016-03-01");
        }

        public void Dispose() => Registry.CurrentUser.DeleteSubKeyTree(_path, false);

        /// <summary>Joins the tool as Program.Setup does, over a test registry key and the fakes.</summary>
        private void Run()
        {
            var state = new MigrationStateService(_regedit);
            var installation = new InstallationTimestampProvider(_regedit);
            var folder = new VideoConverterFolderCreationTimestampProvider(new DirectoryCreationTime(), new VideoConverterFolderPathProvider(_regedit));
            var migrator = new Migrator(installation, folder, new InstalledPacksProvider(_regedit), new LicenseActivator(_regedit, _protector),
                _fakes, new MigrationApiUrlProvider(new EnvironmentProvider(_regedit)));
            var analytics = new AnalyticCollector(new Mapper().GetMapping(), new RequiredParameters("UA-00000000-0", "cid"), _fakes);
            new MigratorTool(migrator, new MigrationDeterminator(_fakes, installation, state), analytics, state, _fakes).Start();
        }

        [Fact]
        public void MigrationSendsInstalledKeysAndInstallsTheAnsweredPacks()
        {
            _regedit.SetValue("WebPackLicenseKey", _protector.EncodeString("WEB-1"));
            _fakes.Answer = "{\"Status\":\"OK\",\"ActivatedPacks\":[{\"PackName\":\"GoldPack\",\"Key\":\"GOLD-1\"},{\"PackName\":\"OtherPack\",\"Key\":\"X\"}]}";

            Run();

            var (url, body) = Assert.Single(_fakes.Posts);
            Assert.Equal("http://activation.dravoto.example/Migration/v1/index.php", url);
            Assert.Contains("\"InstallationTimestamp\":\"2016-03-01T00:00:00\"", body);
            Assert.Contains("\"ActivatedPacks\":[{\"PackName\":\"WebPack\",\"Key\":\"WEB-1\"}]", body);
            Assert.Equal("GOLD-1", _protector.DecodeString(_regedit.GetValue("LicenseKey", string.Empty)));
            Assert.Equal(1, _regedit.GetValue("GoldPackActivated", 0));
            Assert.Equal("1", _regedit.GetValue("MigrationVersion", string.Empty));
            Assert.Equal(new[] { "Migration success." }, _fakes.Output);
            Assert.Contains("ea=migration_start&el=WebPack", _fakes.Hits[0]);
            Assert.Contains("ea=migration_success&el=GoldPack%2COtherPack", _fakes.Hits[1]);
        }

        [Theory]
        [InlineData("MigrationVersion", "1", true, "Migration not needed.")]
        [InlineData("InstallationTimeStamp", "2017-06-01", true, "Migration not needed.")]
        [InlineData("InstallationTimeStamp", "2017-05-30", false, "No Internet connection.")]
        [InlineData("MigrationVersion", "2", true, "Migration failed: MigrationTool.Utils.UnsupportedMigrationVersionException")]
        public void MigrationIsNotPostedWhenNotNeededOrNotAllowed(string name, string value, bool internet, string output)
        {
            _regedit.SetValue(name, value);
            _fakes.Internet = internet;

            Run();

            Assert.Empty(_fakes.Posts);
            Assert.StartsWith(output, Assert.Single(_fakes.Output));
        }

        [Theory]
        [InlineData("{\"Status\":\"Error\",\"ErrorMessage\":\"refused\"}", "MigrationTool.Utils.MigrationException: refused")]
        [InlineData(null, "System.Net.WebException")]
        public void RefusedOrFailedMigrationInstallsNothing(string answer, string error)
        {
            _fakes.Answer = answer;

            Run();

            Assert.StartsWith("Migration failed: " + error, Assert.Single(_fakes.Output));
            Assert.Equal(string.Empty, _regedit.GetValue("MigrationVersion", string.Empty));
            Assert.Equal(string.Empty, _regedit.GetValue("LicenseKey", string.Empty));
            Assert.Contains("ea=migration_fail", _fakes.Hits.Last());
        }

        private sealed class Fakes : IInternetChecker, IHttpClient, IConsole, IWebClient
        {
            public bool Internet = true;
            public string Answer;
            public readonly List<(string Url, string Body)> Posts = new List<(string, string)>();
            public readonly List<string> Output = new List<string>();
            public readonly List<string> Hits = new List<string>();

            public bool CheckInternetConnection() => Internet;

            public string Post(string url, string body)
            {
                Posts.Add((url, body));
                return Answer ?? throw new WebException("Fail to make POST request at url " + url);
            }

            public void WriteLine(string message) => Output.Add(message);

            public void Post(byte[] data) => Hits.Add(Encoding.UTF8.GetString(data));
        }
    }
}

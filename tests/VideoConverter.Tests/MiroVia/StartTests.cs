using System;
using System.Threading.Tasks;
using Common;
using Common.Tools;
using Regedit = Common.Tools.Regedit;
using ConverterCommon.Models;
using Microsoft.Win32;
using VideoConverter.Tests.Helpers;
using VideoConverter.ViewModels;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class StartTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.Start." + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(_path, false);
        }

        [Fact]
        public void ServicesAreCreatedAndJoinedWithoutAWindow()
        {
            var services = new AppServices(new Regedit(_path));

            Assert.Same(services.ApplicationSettings, ApplicationSettings.Instance);
            Assert.Same(services.Options, Options.Instance);
            Assert.Same(services.Regedit, global::ConverterCommon.Models.ConvertSettings.SettingsBase.Regedit);
            Assert.Equal("DravotoVideoConverter", ApplicationSettings.Instance.CurrentApplication);
            Assert.NotNull(services.Analytics);
            Assert.NotNull(services.DialogShower);
            Assert.NotNull(services.LicenseManagers.GoldPackLicenseManager);
        }

        [Fact]
        public void FavouriteFormatsSurviveARestart()
        {
            var regedit = new Regedit(_path);
            var mainViewModel = new MainViewModel(regedit, null, null, null, null, null);
            mainViewModel.FavouriteFormats.Add("MP4");
            mainViewModel.FavouriteFormats.Add("DVD");
            regedit.Open(true);
            mainViewModel.WriteToRegistryFavouriteButton(regedit);
            regedit.Close();

            var restarted = new MainViewModel(new Regedit(_path), null, null, null, null, null);

            Assert.Equal(new[] { "DVD", "MP4" }, restarted.FavouriteFormats);
        }
    
        private MainViewModel MainViewModelOverUpdateServer(out AppServices services)
        {
            services = new AppServices(new Regedit(_path));
            var updatePage = new UpdatePageViewModel(services.Options, services.Regedit, false, services.ApplicationSettings, null, null);
            return new MainViewModel(services.Regedit, null, updatePage, null, null, null);
        }

        [Fact]
        public async Task NewVersionShowsTheUpdateBannerAndTheThirdShowingResetsThePromotionCounters()
        {
            using (var server = new LocalHttpServer(request => (200, "<UpdateInfo><AppVersion>99.0</AppVersion><DownloadURL>http://127.0.0.1/setup.exe</DownloadURL></UpdateInfo>")))
            using (server.AsDefaultProxy())
            {
                var mainViewModel = MainViewModelOverUpdateServer(out var services);
                services.ApplicationSettings.UpdateAlreadyShownTimes = 2;
                services.Options.GoldPackAlreadyShownTimes = 4;

                await mainViewModel.CheckForUpdateAsync();

                Assert.True(mainViewModel.IsUpdatePageVisible);
                Assert.StartsWith("http://www.update-server.example/update?id=DravotoVideoConverter&", server.Requests[0].Url);
                Assert.Equal(3, services.ApplicationSettings.UpdateAlreadyShownTimes);
                Assert.Equal(0, services.Options.GoldPackAlreadyShownTimes);
            }
        }

        [Fact]
        public async Task UnreachableUpdateServerLeavesTheBannerHidden()
        {
            using (var server = new LocalHttpServer(request => (500, "")))
            using (server.AsDefaultProxy())
            {
                var mainViewModel = MainViewModelOverUpdateServer(out var services);

                await mainViewModel.CheckForUpdateAsync();

                Assert.False(mainViewModel.IsUpdatePageVisible);
                Assert.Equal(0, services.ApplicationSettings.UpdateAlreadyShownTimes);
            }
        }
    }
}

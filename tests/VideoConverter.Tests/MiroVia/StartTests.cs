using System;
using Common;
using Common.Tools;
using Regedit = Common.Tools.Regedit;
using ConverterCommon.Models;
using Microsoft.Win32;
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
            Assert.Equal("DravotoVideoConverter", ApplicationSettings.Instance.CurrentApplication);
            Assert.NotNull(services.Analytics);
            Assert.NotNull(services.DialogShower);
        }

        [Fact]
        public void FavouriteFormatsSurviveARestart()
        {
            var regedit = new Regedit(_path);
            var mainViewModel = new MainViewModel(regedit, null, null, null);
            mainViewModel.FavouriteFormats.Add("MP4");
            mainViewModel.FavouriteFormats.Add("DVD");
            regedit.Open(true);
            mainViewModel.WriteToRegistryFavouriteButton(regedit);
            regedit.Close();

            var restarted = new MainViewModel(new Regedit(_path), null, null, null);

            Assert.Equal(new[] { "DVD", "MP4" }, restarted.FavouriteFormats);
        }
    }
}

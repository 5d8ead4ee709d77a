using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Common;
using Common.Experiments.Tools;
using Common.Services;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using Microsoft.Win32;
using VideoConverter.Services;
using VideoConverter.Tests.Monetization;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.ProgressViewModels;
using VideoConverter.ViewModels.SettingsViewModels;
using VideoConverter.ViewModels.SuperSpeedPack;
using WelroTo;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class FormatSettingsTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.MiroVia." + Guid.NewGuid().ToString("N");
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "fmt-" + Guid.NewGuid().ToString("N"));
        private readonly Options _options;
        private readonly UserNavigator _navigator = new UserNavigator();
        private readonly MainViewModel _mainViewModel;

        // the modal windows: the first one shown runs what the user does in it
        private class UserNavigator : INavigator
        {
            public Action<object> User;
            public readonly List<object> Shown = new List<object>();
            public readonly List<object> Closed = new List<object>();
#pragma warning disable 67
            public event Action<object> WindowShown;
#pragma warning restore 67

            public void NavigateTo(object viewModel)
            {
                Shown.Add(viewModel);
                if (Shown.Count == 1)
                    User(viewModel);
            }

            public void CloseByInstance(object viewModel) => Closed.Add(viewModel);

            public void Close(object viewModel) => Closed.Add(viewModel);
        }

        public FormatSettingsTests()
        {
            Directory.CreateDirectory(_dir);
            _options = new Options(new Common.Tools.Regedit(_path));
            string clip = Path.Combine(_dir, "clip.avi");
            File.WriteAllBytes(clip, new byte[16]);
            JoinSettings.Join = false;
            Track.Tracks.Clear();
            var track = new VideoTrack
            {
                FileName = clip, Title = "clip", Duration = TimeSpan.FromSeconds(10),
                VideoFormat = new FormatCodecVideo { Width = 1920, Height = 1080, Bitrate = 8000000, FrameRate = 25 },
                AudioFormat = new FormatCodecAudio { Bitrate = 192000, SampleRate = 48000, Channels = 2 }
            };
            Track.Tracks.Add(track);
            // the clip is also the list's one row: the session the dialog saves holds the list
            _mainViewModel = new MainViewModel(new Common.Tools.Regedit(_path), null, null, null, null, null);
            _mainViewModel.Tracks.Add(new ProjectTests.Row(track));
            FormatSettings.OutputPathCollection.Clear();
            FormatSettings.OutputPathCurrentIndex = -1;
        }

        public void Dispose()
        {
            WorkingProject.RemoveProject();
            Track.Tracks.Clear();
            FormatSettings.OutputPathCollection.Clear();
            _options.DeleteTempFolder();
            Registry.CurrentUser.DeleteSubKeyTree(_path, false);
            Directory.Delete(_dir, true);
        }

        // the MP4 dialog as the program joins it: its manager over the engine stand-in, the progress window through the navigator
        private CellPhonePropertiesViewModel Dialog(string recentFolder, out ConvertManager manager)
        {
            FormatSettings.OutputPathCollection.Add(new OutputPathViewModel(null, recentFolder));
            var settings = new FormatSettings("MP4");
            var job = manager = new ConvertManager(settings, _options, () => false, new TempFolderManager(_options), null, null, null, null, false, null, new RecordingDialogs());
            var progress = new ConversionProgressUiService(() => new ConversionSuperSpeedPackProgressViewModel(job, _options,
                new SuperSpeedPackProgressViewModel(() => { }), settings, null, new PaymentParametersBuilder(), () => { }, null, _navigator, null,
                CultureInfo.InvariantCulture, null, null, null, null) { ConversionTimeEstimator = new ConversionTimeEstimator() });
            return new CellPhonePropertiesViewModel(settings, manager, progress, null, new RemoveBrandingVisibilityProvider(() => false), null, null, _mainViewModel.WorkingProject,
                _options, new TempFolderManager(_options), null, _navigator, null, null, null, null, null, null);
        }

        [Fact]
        public void Mp4DialogConvertsWithTheChosenPresetIntoTheChosenFolder()
        {
            string folder = Path.Combine(_dir, "out");
            var dialog = Dialog(folder, out var manager);
            _navigator.User = shown =>
            {
                Assert.Same(dialog, shown);
                Assert.Equal(new[] { "MP4 HD 720p", "MP4 480p" }, dialog.Presets.Select(p => p.Name));
                Assert.Contains("1280x720", dialog.OutputFormatProperties);
                Assert.Equal(Path.Combine(folder, "clip.mp4"), dialog.OutputPathCurrent);
                dialog.PresetIndex = 1;
                Assert.Contains("852x480", dialog.OutputFormatProperties);
                dialog.ConvertCommand.Execute(null);
            };

            dialog.ShowProperties();

            Assert.Equal(new object[] { dialog }, _navigator.Closed);
            var window = Assert.IsType<ConversionSuperSpeedPackProgressViewModel>(_navigator.Shown[1]);
            Assert.Equal(Path.Combine(folder, "clip.mp4"), Assert.Single(window.TextLines).FileName);
            Assert.Equal(ProcessState.Converting, manager.State);
            var source = Assert.Single(manager.Converter.SourceQueue);
            Assert.Equal(new[] { 852, 480 }, new[] { source.VideoFormat.Width, source.VideoFormat.Height });
            Assert.True(Directory.Exists(folder));
            window.Close();
            manager.Converter.Close();
        }

        [Fact]
        public void DialogStaysOpenWithoutProgressWhenTheOutputFolderCannotBeMade()
        {
            string file = Path.Combine(_dir, "file");
            File.WriteAllBytes(file, new byte[1]);
            var dialog = Dialog(Path.Combine(file, "out"), out var manager);
            _navigator.User = shown => dialog.ConvertCommand.Execute(null);

            dialog.ShowProperties();

            Assert.Empty(_navigator.Closed);
            Assert.Single(_navigator.Shown);
            Assert.Equal(ErrorType.FailOutputDirectory, manager.Converter.Error);
        }
    }
}

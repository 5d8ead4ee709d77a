using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Threading;
using Common;
using Common.Services;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using Microsoft.Win32;
using SplitTesting;
using VideoConverter.Tests.Helpers;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.ProgressViewModels;
using Xunit;
using Regedit = Common.Tools.Regedit;

namespace VideoConverter.Tests.MiroVia
{
    /// <summary>
    /// Addresses pasted in the start's main window and converted to MP4: each is downloaded to the temp folder, then converted.
    /// </summary>
    [Collection("Serial")]
    public class WebJobTests : IDisposable
    {
        private readonly string _key = @"Software\VideoConverter.Tests.MiroVia.Web." + Guid.NewGuid().ToString("N");
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly Navigator _navigator = new Navigator();
        private AppServices _services;

        public WebJobTests()
        {
            Directory.CreateDirectory(_folder);
            Track.Tracks.Clear();
            FormatSettings.OutputPathCollection.Clear();
            FormatSettings.OutputPathCollection.Add(new OutputPathViewModel(null, _folder));
        }

        public void Dispose()
        {
            Track.Tracks.Clear();
            FormatSettings.OutputPathCollection.Clear();
            _services?.Options.DeleteTempFolder();
            Registry.CurrentUser.DeleteSubKeyTree(_key, false);
            Directory.Delete(_folder, true);
            SplitTests.Clear();
        }

        private class Navigator : INavigator
        {
            public readonly List<object> Shown = new List<object>();
#pragma warning disable 67
            public event Action<object> WindowShown;
#pragma warning restore 67
            public void NavigateTo(object viewModel)
            {
                Shown.Add(viewModel);
                (viewModel as ConvertPropertiesViewModel)?.ConvertCommand.Execute(null);
            }
            public void CloseByInstance(object viewModel) { }
            public void Close(object viewModel) { }
        }

        /// <summary>Pastes the addresses in the start's main window and waits for their rows.</summary>
        private MainViewModel Paste(params string[] urls)
        {
            _services = new AppServices(new Regedit(_key));
            var mainViewModel = _services.CreateMainViewModel(_navigator, null);
            mainViewModel.AddFiles(new[] { string.Join("\n", urls) });
            Assert.True(SpinWait.SpinUntil(() => Track.Tracks.Count == urls.Length, 60000));
            return mainViewModel;
        }

        /// <summary>Converts the list to MP4 and runs the job's progress window until it ends, on a thread whose dispatcher runs only this job's timers.</summary>
        private ConversionSuperSpeedPackProgressViewModel Convert(MainViewModel mainViewModel)
        {
            ConversionSuperSpeedPackProgressViewModel window = null;
            ExceptionDispatchInfo error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    mainViewModel.ChooseFormat("MP4");
                    window = Assert.IsType<ConversionSuperSpeedPackProgressViewModel>(_navigator.Shown.Last());
                    var frame = new DispatcherFrame();
                    var end = DateTime.Now.AddSeconds(90);
                    var watch = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
                    watch.Tick += (s, e) => frame.Continue = !window.IsCompleted && DateTime.Now < end;
                    watch.Start();
                    Dispatcher.PushFrame(frame);
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
            });
            thread.Start();
            thread.Join();
            error?.Throw();
            return window;
        }

        /// <summary>The file a web track was downloaded to (in the job's temp folder) and handed to the converter.</summary>
        private static string Downloaded(ConversionSuperSpeedPackProgressViewModel window, string name)
        {
            var source = ((ConvertManager)window.Manager).Converter.SourceQueue.Single(s => s.Name == name);
            return File.ReadAllText(((URLTrackBase)source.Track).FileName);
        }

        [Fact]
        public void PastedAddressesAreDownloadedAndConverted()
        {
            using (var server = new LocalHttpServer(r => (200, r.Url.Contains("first") ? new string('1', 70000) : new string('2', 50000))))
            {
                var window = Convert(Paste(server.Address + "video/first.mp4", server.Address + "video/second.mp4"));

                Assert.True(window.IsCompleted);
                Assert.Equal(new[] { "first.mp4", "second.mp4" }, window.Manager.TrackManagers.Select(row => Path.GetFileName(row.FileName)).OrderBy(n => n));
                Assert.Equal(new[] { Path.Combine(_folder, "first.mp4"), Path.Combine(_folder, "second.mp4") },
                    ((ConvertManager)window.Manager).Converter.SourceQueue.Select(s => s.OutputPath).OrderBy(p => p));
                Assert.Equal(new string('1', 70000), Downloaded(window, "first"));
                Assert.Equal(new string('2', 50000), Downloaded(window, "second"));
            }
        }

        [Fact]
        public void AnAddressGoneAtDownloadTimeEndsItsRowAndTheOtherIsConverted()
        {
            using (var server = new LocalHttpServer(r => (200, "media")))
            {
                MainViewModel mainViewModel;
                using (var closing = new LocalHttpServer(r => (200, "media")))
                    mainViewModel = Paste(server.Address + "video/kept.mp4", closing.Address + "video/gone.mp4");

                var window = Convert(mainViewModel);

                Assert.True(window.IsCompleted);
                Assert.Equal(ProcessState.ErrorDownload, window.Manager.TrackManagers.Single(row => row.Name == "gone").State);
                Assert.Equal("media", Downloaded(window, "kept"));
            }
        }

        /// <summary>Every event of a download has a sender; the senders post through the local server.</summary>
        [Fact]
        public void WithStatisticsOnADownloadRaisesNoException()
        {
            new ApplicationSettings(new Regedit(_key)) { IsStatisticsInstalled = true };
            var httpProxy = Environment.GetEnvironmentVariable("http_proxy");
            using (var server = new LocalHttpServer(r => (200, "media")))
            using (server.AsDefaultProxy())
            {
                Environment.SetEnvironmentVariable("http_proxy", server.Address);
                try
                {
                    var window = Convert(Paste(server.Address + "video/clip.mp4"));

                    Assert.True(window.IsCompleted);
                    Assert.Equal("media", Downloaded(window, "clip"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("http_proxy", httpProxy);
                }
            }
        }
    }
}

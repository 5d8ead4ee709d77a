using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Common;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using Microsoft.Win32;
using SplitTesting;
using VideoConverter.Tests.Helpers;
using VideoConverter.Tests.Monetization;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.ProgressTestLineViewModels;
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
        private readonly RecordingNavigator _navigator = new RecordingNavigator { User = shown => (shown as ConvertPropertiesViewModel)?.ConvertCommand.Execute(null) };
        private AppServices _services;

        public WebJobTests()
        {
            Directory.CreateDirectory(_folder);
            Track.Tracks.Clear();
            // the output folder an earlier session saved
            new Regedit(_key).SetValue("OutputDirectory", _folder);
        }

        public void Dispose()
        {
            Track.Tracks.Clear();
            JoinSettings.Join = false;
            _services?.Options.DeleteTempFolder();
            Registry.CurrentUser.DeleteSubKeyTree(_key, false);
            Directory.Delete(_folder, true);
            SplitTests.Clear();
        }

        /// <summary>Pastes the addresses in the start's main window and waits for their rows.</summary>
        private MainViewModel Paste(params string[] urls)
        {
            // the rows come one at a time, as on the program's UI thread, on the parsers' threads: no other test's context (a dispatcher
            // nobody pumps now) is the list's thread
            SynchronizationContext.SetSynchronizationContext(new ListThread());
            _services = new AppServices(new Regedit(_key));
            var mainViewModel = _services.CreateMainViewModel(_navigator, null);
            SynchronizationContext.SetSynchronizationContext(null);
            mainViewModel.AddFiles(new[] { string.Join("\n", urls) });
            Assert.True(SpinWait.SpinUntil(() => Track.Tracks.Count >= urls.Length, 60000));
            return mainViewModel;
        }

        internal sealed class ListThread : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                lock (this)
                    d(state);
            }
        }

        /// <summary>Converts the list (to MP4 unless told) and runs the job's progress window until it ends, on a thread whose dispatcher runs only this job's timers.</summary>
        private ConversionSuperSpeedPackProgressViewModel Convert(MainViewModel mainViewModel, string format = "MP4")
        {
            ConversionSuperSpeedPackProgressViewModel window = null;
            JobThread.Run(() => window = RunJob(mainViewModel, format));
            return window;
        }

        /// <summary>Converts the list and runs the job's progress window until it ends, on the job thread it is called on.</summary>
        private ConversionSuperSpeedPackProgressViewModel RunJob(MainViewModel mainViewModel, string format = "MP4")
        {
            mainViewModel.ChooseFormat(format);
            var window = Assert.IsType<ConversionSuperSpeedPackProgressViewModel>(_navigator.Shown.Last());
            JobThread.RunUntil(() => window.IsCompleted);
            return window;
        }

        /// <summary>Adds the media clip's row as a drop adds it (the rows' own images need WPF, which Mono lacks).</summary>
        private static void AddClip(MainViewModel mainViewModel, string title)
        {
            var clip = new VideoTrack { FileName = OneClipJobTestBase.MediaClip, Title = title, Duration = TimeSpan.FromSeconds(1) };
            Track.Tracks.Add(clip);
            mainViewModel.Tracks.Add(new ProjectTests.Row(clip));
        }

        /// <summary>Every address is answered with the media clip (by a slow site after the delay), except the gone ones.</summary>
        internal static LocalHttpServer MediaServer(int delay = 0)
        {
            var clip = File.ReadAllBytes(OneClipJobTestBase.MediaClip);
            return new LocalHttpServer(r =>
            {
                Thread.Sleep(delay);
                return (200, clip);
            });
        }

        /// <summary>Serves the page "gallery" quoting two videos, harbour and fireworks, each the media clip.</summary>
        internal static LocalHttpServer GalleryServer()
        {
            var clip = File.ReadAllBytes(OneClipJobTestBase.MediaClip);
            var page = Encoding.UTF8.GetBytes("<html><title>Summer gallery</title><video src=\"harbour.mp4\"></video><a href='/media/fireworks.mp4'>more</a></html>");
            return new LocalHttpServer(r => (200, r.Url.EndsWith(".mp4") ? clip : page));
        }

        /// <summary>The media clip, then empty transport-stream packets.</summary>
        private static byte[] ClipAndEmptyPackets(int count)
        {
            var packet = new byte[] { 0x47, 0x1F, 0xFF, 0x10 }.Concat(Enumerable.Repeat((byte)0xFF, 184));
            return File.ReadAllBytes(OneClipJobTestBase.MediaClip).Concat(Enumerable.Repeat(packet, count).SelectMany(p => p)).ToArray();
        }

        /// <summary>The output begins with the media clip (a branded output goes on with the logo).</summary>
        internal static void AssertHoldsTheClip(string output)
        {
            var clip = File.ReadAllBytes(OneClipJobTestBase.MediaClip);
            Assert.Equal(clip, File.ReadAllBytes(output).Take(clip.Length));
        }

        [Fact]
        public void PastedAddressesAreDownloadedAndConverted()
        {
            using (var server = MediaServer())
            {
                var window = Convert(Paste(server.Address + "video/first.mp4", server.Address + "video/second.mp4"));

                Assert.Equal(ProcessState.Finished, window.Manager.State);
                Assert.All(window.Manager.TrackManagers, row => Assert.Equal(ProcessState.Finished, row.State));
                AssertHoldsTheClip(Path.Combine(_folder, "first.mp4"));
                AssertHoldsTheClip(Path.Combine(_folder, "second.mp4"));
            }
        }

        /// <summary>A page quoting two videos gives a row for each, and both are converted.</summary>
        [Fact]
        public void APageQuotingTwoVideosGivesBothConverted()
        {
            using (var server = GalleryServer())
            {
                var mainViewModel = Paste(server.Address + "gallery");
                Assert.True(SpinWait.SpinUntil(() => Track.Tracks.Count == 2, 10000));

                Assert.Equal(ProcessState.Finished, Convert(mainViewModel).Manager.State);
                AssertHoldsTheClip(Path.Combine(_folder, "harbour.mp4"));
                AssertHoldsTheClip(Path.Combine(_folder, "fireworks.mp4"));
            }
        }

        [Fact]
        public void AnAddressGoneAtDownloadTimeEndsItsRowAndTheOtherIsConverted()
        {
            using (var server = MediaServer())
            {
                MainViewModel mainViewModel;
                using (var closing = MediaServer())
                    mainViewModel = Paste(server.Address + "video/kept.mp4", closing.Address + "video/gone.mp4");

                var rows = Convert(mainViewModel).Manager.TrackManagers;

                Assert.Equal(ProcessState.ErrorDownload, rows.Single(row => row.Name == "gone").State);
                Assert.Equal(ProcessState.Finished, rows.Single(row => row.Name == "kept").State);
                AssertHoldsTheClip(Path.Combine(_folder, "kept.mp4"));
            }
        }

        [Fact]
        public void AnHtml5JobWhoseDownloadsAllFailEndsInError()
        {
            MainViewModel mainViewModel;
            using (var closing = MediaServer())
                mainViewModel = Paste(closing.Address + "video/gone.mp4");

            var window = Convert(mainViewModel, "HTML5");

            Assert.True(window.IsCompleted);
            Assert.Equal(ProcessState.Error, window.Manager.State);
        }

        /// <summary>A file of 128 KiB or more is probed once that much of it has come: its length is read in seconds.</summary>
        [Fact]
        public void AServedFileOver128KiBIsConvertedWithItsRealLength()
        {
            // up to 150 KiB
            using (var server = new LocalHttpServer(r => (200, ClipAndEmptyPackets(800))))
            {
                var mainViewModel = Paste(server.Address + "video/large.mp4");

                Assert.Equal(TimeSpan.FromSeconds(1), Track.Tracks.Single().Duration);
                Assert.Equal(ProcessState.Finished, Convert(mainViewModel).Manager.State);
            }
        }

        /// <summary>With the join box ticked, an address and then a dropped clip make one output once the download has come, the
        /// address's file first, and each row shows the job's end.</summary>
        [Theory]
        [InlineData("MP4", "street.mp4")]
        [InlineData("HTML5", "street.mp4", "street.ogv", "street.webm")]
        public void AJoinThatHoldsAnAddressMakesOneOutputInListOrder(string format, params string[] outputs)
        {
            var served = ClipAndEmptyPackets(10);
            using (var server = new LocalHttpServer(r => (200, served)))
            {
                var mainViewModel = Paste(server.Address + "video/street.mp4");
                AddClip(mainViewModel, "clip");
                JoinSettings.Join = true;

                var window = Convert(mainViewModel, format);

                Assert.Equal(ProcessState.Finished, window.Manager.State);
                Assert.All(window.Manager.TrackManagers, row => Assert.Equal(ProcessState.Finished, row.State));
                Assert.Equal(outputs, Directory.GetFiles(_folder).Select(Path.GetFileName).OrderBy(f => f));
                var joined = served.Concat(File.ReadAllBytes(OneClipJobTestBase.MediaClip)).ToList();
                Assert.All(outputs, output => Assert.Equal(joined, File.ReadAllBytes(Path.Combine(_folder, output)).Take(joined.Count)));
            }
        }

        /// <summary>A join whose downloaded file is no video ends, its slow download stopped; the next job, of two files, runs to its end.</summary>
        [Fact]
        public void AJoinWhoseDownloadIsNoVideoStopsItsDownloadsAndTheNextJobRuns()
        {
            var clip = File.ReadAllBytes(OneClipJobTestBase.MediaClip);
            var delay = 0;
            using (var server = new LocalHttpServer(r =>
            {
                Thread.Sleep(r.Url.Contains("harbour") ? delay : 0);
                return (200, r.Url.Contains("notes") ? new byte[1000] : clip);
            }))
            {
                var mainViewModel = Paste(server.Address + "video/notes.mp4", server.Address + "video/harbour.mp4");
                AddClip(mainViewModel, "clip");
                JoinSettings.Join = true;
                delay = 2000;
                ConversionSuperSpeedPackProgressViewModel join = null, next = null;

                JobThread.Run(() =>
                {
                    join = RunJob(mainViewModel);
                    Track.Tracks.Clear();
                    mainViewModel.Tracks.Clear();
                    JoinSettings.Join = false;
                    AddClip(mainViewModel, "first");
                    AddClip(mainViewModel, "second");
                    next = RunJob(mainViewModel);
                });

                Assert.DoesNotContain(join.Manager.TrackManagers, row => row.State == ProcessState.Downloading);
                Assert.Equal(ProcessState.Finished, next.Manager.State);
            }
        }

        /// <summary>A join whose download is gone ends its other rows cancelled.</summary>
        [Fact]
        public void AJoinWhoseDownloadIsGoneEndsItsOtherRowsCancelled()
        {
            MainViewModel mainViewModel;
            using (var closing = MediaServer())
                mainViewModel = Paste(closing.Address + "video/gone.mp4");
            AddClip(mainViewModel, "clip");
            JoinSettings.Join = true;

            var rows = Convert(mainViewModel).Manager.TrackManagers;

            Assert.Equal(ProcessState.ErrorDownload, rows.Single(row => row.Name == "gone").State);
            Assert.Equal(ProcessState.Cancelled, rows.Single(row => row.Name == "clip").State);
        }

        /// <summary>Pastes an address in the start's main window, waits for a message and gives the captions told; no row is added.</summary>
        private List<string> PasteUntilTold(string url)
        {
            var dialogs = new RecordingDialogs();
            SynchronizationContext.SetSynchronizationContext(null);
            _services = new AppServices(new Regedit(_key)) { DialogShower = dialogs };
            _services.CreateMainViewModel(_navigator, null).AddFiles(new[] { url });

            Assert.True(SpinWait.SpinUntil(() => dialogs.Captions.Count > 0, 60000));
            Assert.Empty(Track.Tracks);
            return dialogs.Captions;
        }

        [Fact]
        public void AnAddressWithNoVideoTellsTheUser()
        {
            using (var server = new LocalHttpServer(r => (404, string.Empty)))
                Assert.Equal(new[] { Common.QuavaLia.MsgTitleNoVideo }, PasteUntilTold(server.Address + "video/missing.mp4"));
        }

        [Fact]
        public void APageWhoseServerCantBeReachedTellsTheUser()
        {
            string page;
            using (var gone = new LocalHttpServer(r => (200, string.Empty)))
                page = gone.Address + "pages/news.html";

            Assert.Equal(new[] { Common.QuavaLia.MsgTitleConnectionError }, PasteUntilTold(page));
        }

        /// <summary>Every event of a download and of opening its converted file has a sender; the senders post through the local server.</summary>
        [Fact]
        public void WithStatisticsOnADownloadAndOpeningItsConvertedFileRaiseNoException()
        {
            new ApplicationSettings(new Regedit(_key)) { IsStatisticsInstalled = true };
            var httpProxy = Environment.GetEnvironmentVariable("http_proxy");
            using (var server = MediaServer())
            using (server.AsDefaultProxy())
            {
                Environment.SetEnvironmentVariable("http_proxy", server.Address);
                try
                {
                    var line = Assert.IsType<ProgressTextLineViewModel>(Assert.Single(Convert(Paste(server.Address + "video/clip.mp4")).TextLines));
                    Assert.Equal(ProcessState.Finished, line.ProcessState);

                    // the file then opens through the shell, or a WPF dialog says it can't: neither is there under Mono
                    var error = Record.Exception(() => line.OpenCommand.Execute(null));
                    Assert.True(error == null || error is TypeLoadException, error?.ToString());
                }
                finally
                {
                    Environment.SetEnvironmentVariable("http_proxy", httpProxy);
                }
            }
        }
    }
}

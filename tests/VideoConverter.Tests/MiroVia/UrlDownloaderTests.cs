using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using AlvaLin;
using Analytics;
using Common;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using Microsoft.Win32;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Tests.Helpers;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class UrlDownloaderTests : IDisposable
    {
        private readonly string _key = @"Software\VideoConverter.Tests.MiroVia.Url." + Guid.NewGuid().ToString("N");
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly Common.Tools.Regedit _regedit;

        public UrlDownloaderTests()
        {
            _regedit = new Common.Tools.Regedit(_key);
            Directory.CreateDirectory(_folder);
            global::GlobalSettings.GlobalSettings.Init(new global::GlobalSettings.GlobalInfo());
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(_key, false);
            Directory.Delete(_folder, true);
        }

        /// <summary>Parses the address as the track list does and gives the track the file the manager would.</summary>
        private URLTrack AddUrl(string url, string fileName)
        {
            var parser = new MediaSiteParser(url);
            parser.Open();
            for (int i = 0; i < 300 && !parser.IsCompleted; i++)
                Thread.Sleep(50);
            var track = URLTrack.CreateURLTrack(url, parser, false);
            track.FileName = Path.Combine(_folder, fileName);
            return track;
        }

        /// <summary>Runs the downloader on this thread's dispatcher until the job ends.</summary>
        private Downloader Download(params URLTrackBase[] tracks)
        {
            var downloader = new Downloader(new FormatSettings("MP3"), new Options(_regedit), new ApplicationSettings(_regedit),
                new global::Analytics.Analytics(true, new IAnalyticsSender[0], null));
            downloader.Init();
            downloader.Download(new List<URLTrackBase>(tracks));

            var frame = new DispatcherFrame();
            var end = DateTime.Now.AddSeconds(20);
            var watch = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            watch.Tick += (s, e) => frame.Continue = downloader.State != OperationState.Finished && downloader.State != OperationState.Error && DateTime.Now < end;
            watch.Start();
            Dispatcher.PushFrame(frame);
            watch.Stop();
            return downloader;
        }

        [Fact]
        public void AMediaUrlIsDetectedAndDownloadedToTheTracksFile()
        {
            var media = new string('m', 70000);
            using (var server = new LocalHttpServer(r => (200, media)))
            {
                var track = AddUrl(server.Address + "video/clip.mp4", "clip.mp4");
                Assert.Equal("clip", track.Title);

                var downloader = Download(track);

                Assert.Equal(OperationState.Finished, downloader.State);
                Assert.Equal(OperationState.Finished, downloader.DownloadSourceQueue[0].State);
                Assert.Equal(100, downloader.Progress);
                Assert.Equal(media, File.ReadAllText(track.FileName));
            }
        }

        [Fact]
        public void ASourceThatCannotBeDownloadedFailsAloneAndTheJobOnlyWhenAllFail()
        {
            using (var server = new LocalHttpServer(r => (200, "media")))
            {
                var good = AddUrl(server.Address + "good.mp4", "good.mp4");
                URLTrack gone;
                using (var closing = new LocalHttpServer(r => (200, "media")))
                    gone = AddUrl(closing.Address + "gone.mp4", "gone.mp4");

                var downloader = Download(good, gone);
                Assert.Equal(OperationState.Finished, downloader.State);
                Assert.Equal(OperationState.Finished, downloader.DownloadSourceQueue[0].State);
                Assert.Equal(OperationState.Error, downloader.DownloadSourceQueue[1].State);
                Assert.Equal("media", File.ReadAllText(good.FileName));

                Assert.Equal(OperationState.Error, Download(gone).State);
            }
        }
    }
}

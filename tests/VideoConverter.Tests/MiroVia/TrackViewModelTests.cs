using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AlvaLin;
using ConverterCommon.Models.Tracks;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Tests.Helpers;
using VideoConverter.ViewModels.TrackViewModels;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class TrackViewModelTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public TrackViewModelTests()
        {
            Directory.CreateDirectory(_folder);
            global::GlobalSettings.GlobalSettings.Init(new global::GlobalSettings.GlobalInfo());
            Track.Tracks.Clear();
        }

        public void Dispose()
        {
            Track.Tracks.Clear();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void APlaylistRowShowsItsTrackAndDeletesItselfFromTheTracks()
        {
            var playlist = new URLPlayListTrack(false) { Title = "mix", Duration = TimeSpan.FromSeconds(3725), VideoTracks = new List<URLTrack>() };
            Track.Tracks.Add(playlist);
            var row = new URLPlaylistTrackViewModel(playlist, null, null, false, null, null, null, null, null, null, null, null);
            Assert.Equal("mix", row.Title);
            Assert.Equal("1:02:05", row.Duration);

            object deleted = null;
            row.Deleted += (sender, e) => deleted = sender;
            row.DeleteCommand.Execute(null);

            Assert.Same(row, deleted);
            Assert.Empty(Track.Tracks);
        }

        [Fact]
        public void ASlideShowTakesThePicturesThatOpenAndLastsAnIntervalEach()
        {
            var picture = Path.Combine(_folder, "a.png");
            new System.Drawing.Bitmap(4, 3).Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            var notAPicture = Path.Combine(_folder, "b.jpg");
            File.WriteAllText(notAPicture, "text");
            var track = new SlideShowTrack();

            track.AddPhotos(new List<string> { picture, notAPicture }, out var errors);

            Assert.Equal(new[] { picture }, track.ImageFileNameList);
            Assert.Single(track.MediaSources);
            Assert.Equal(new[] { notAPicture }, errors);
            Assert.Equal(TimeSpan.FromSeconds(5), track.Duration);
        }

        [Fact]
        public void ASlideShowKeepsTheLastThreeSoundtracksAndReselectsAKnownOne()
        {
            var track = new SlideShowTrack();
            foreach (var name in new[] { "1.mp3", "2.mp3", "3.mp3", "4.mp3" })
                track.AudioFileName = name;
            Assert.Equal(new[] { "4.mp3", "3.mp3", "2.mp3" }, track.AudioFileNameCollection);

            track.AudioFileName = "2.mp3";

            Assert.Equal(2, track.CurrentAudioIndex);
            Assert.Equal(3, track.AudioFileNameCollection.Count);
        }

        [Fact]
        public void APlaylistVideoIsDetectedInTheBackgroundAndAFailedAddressReportsIt()
        {
            using (var server = new LocalHttpServer(r => (200, new string('m', 1000))))
            {
                Assert.Equal(MediaSiteParser.ParsingResult.Success, Detect(server.Address + "video/clip.mp4"));
            }

            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            int port = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Assert.Equal(MediaSiteParser.ParsingResult.NoLinks, Detect("http://127.0.0.1:" + port + "/video/clip.mp4"));
        }

        [Fact]
        public void DetectionIsToldOnTheContextThatAsked()
        {
            using (var server = new LocalHttpServer(r => (200, new string('m', 1000))))
            {
                Thread asked = null, told = null;
                JobThread.Run(() =>
                {
                    asked = Thread.CurrentThread;
                    var parser = new MediaSiteParser(server.Address + "video/clip.mp4");
                    parser.DetectedUrl += (sender, r) => told = Thread.CurrentThread;
                    parser.DetectUrlAsync();
                    JobThread.RunUntil(() => told != null);
                });

                Assert.Same(asked, told);
            }
        }

        private static MediaSiteParser.ParsingResult? Detect(string url)
        {
            var parser = new MediaSiteParser(url);
            var done = new ManualResetEventSlim();
            MediaSiteParser.ParsingResult? result = null;
            parser.DetectedUrl += (sender, r) => { result = r; done.Set(); };
            parser.DetectUrlAsync();
            done.Wait(TimeSpan.FromSeconds(20));
            return result;
        }
    }
}

using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using AlvaLin;
using DownloaderCommon;
using DownloaderCommon.Actions;
using DownloaderCommon.ErrorHandlers;
using DownloaderCommon.Errors;
using GlobalSettings;
using VideoConverter.Tests.Helpers;
using Xunit;

namespace VideoConverter.Tests.DownloaderCommon
{
    [Collection("Serial")]
    public class UrlDownloadTests
    {
        public UrlDownloadTests()
        {
            global::GlobalSettings.GlobalSettings.Init(new GlobalInfo());
        }

        private static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
                Thread.Sleep(50);
            Assert.True(done());
        }

        private static MediaSiteParser Parse(string url)
        {
            var parser = new MediaSiteParser(url);
            parser.Open();
            WaitFor(() => parser.IsCompleted);
            return parser;
        }

        private static IDownloadAction CreateDownload(SingleVideoInfo video, string path)
        {
            var creator = new QualityInfoActionCreator(video, new DownloaderErrorHandler(), false, null, path,
                new MediaPathCreator("MiroViaTemp"), 1, null);
            video.VideoLink[0].Visit(creator);
            return creator.DownloadAction;
        }

        [Fact]
        public void ADirectMediaUrlIsParsedAndDownloadedToAFile()
        {
            var media = new string('m', 70000);
            using (var server = new LocalHttpServer(r => (200, media)))
            {
                var parser = Parse(server.Address + "video/clip.mp4");
                Assert.Equal(MediaSiteParser.ParsingResult.Success, parser.LastError);
                var video = (SingleVideoInfo)parser.MediaInfo;
                Assert.Equal("clip", video.m_title);
                Assert.Equal((int)FormatType.MP4, (int)video.VideoLink[0].m_formatType);

                var path = Path.GetTempFileName();
                var action = CreateDownload(video, path);
                string completed = null;
                action.Completed += (s, e) => completed = path;
                action.Start(null);
                WaitFor(() => completed != null);
                Assert.Equal(media, File.ReadAllText(path));
                File.Delete(path);
            }
        }

        [Fact]
        public void APageIsSniffedForTheMediaLinksItQuotes()
        {
            using (var server = new LocalHttpServer(r => r.Url == "/watch"
                ? (200, "<html><title>Holiday</title><video src=\"/files/holiday.webm\"></video></html>")
                : (200, "media")))
            {
                var parser = Parse(server.Address + "watch");
                Assert.Equal(MediaSiteParser.ParsingResult.Success, parser.LastError);
                var video = (SingleVideoInfo)parser.MediaInfo;
                Assert.Equal("Holiday", video.m_title);
                Assert.Equal(server.Address + "files/holiday.webm", Assert.Single(video.VideoLink).m_url);
            }
        }

        [Fact]
        public void AnAddressNothingAnswersIsAnInternetProblem()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var parser = Parse("http://127.0.0.1:" + port + "/watch");

            Assert.Equal(MediaSiteParser.ParsingResult.InternetProblems, parser.LastError);
            Assert.Equal(ConnectionError.ConnectFailure, parser.Error);
        }

        [Fact]
        public void AMissingFileEndsTheDownloadWithAConnectionProblem()
        {
            using (var server = new LocalHttpServer(r => (404, "")))
            {
                var video = new SingleVideoInfo { m_url = server.Address + "gone.mp4" };
                video.AddVideoLinkInfo(new QualityInfo(server.Address + "gone.mp4"));
                var path = Path.GetTempFileName();

                var action = CreateDownload(video, path);
                action.Start(null);
                WaitFor(() => action.State == State.Error);

                Assert.Equal(ErrorMessageCategory.ConnectionProblems, action.Error.GetMessageCategory());
                File.Delete(path);
            }
        }

        [Fact]
        public void StoppingADownloadWithNoPathToSaveToLeavesItFailed()
        {
            var video = new SingleVideoInfo { m_url = "http://127.0.0.1/clip.mp4" };
            video.AddVideoLinkInfo(new QualityInfo("http://127.0.0.1/clip.mp4"));
            var action = CreateDownload(video, "");
            Assert.Equal(State.Error, action.State);

            action.Stop();

            Assert.Equal(State.Error, action.State);
        }
    }
}

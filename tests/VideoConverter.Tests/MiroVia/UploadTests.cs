using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Analytics;
using Common;
using Regedit = Common.Tools.Regedit;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using FMMediaSourceLib;
using FMTransformBaseLib;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Util.Store;
using Microsoft.Win32;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Models.Manager;
using VideoConverter.Models.Manager.YouTubeUploader;
using VideoConverter.Tests.Helpers;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.ProgressViewModels;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class UploadTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.MiroVia.Upload." + Guid.NewGuid().ToString("N");
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "upload-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly Regedit _regedit;
        private readonly Options _options;
        private readonly string _clip;

        /// <summary>
        /// A throwaway key, and "user" signed in to YouTube as the broker keeps it (a fresh token), so no sign-in page opens.
        /// </summary>
        public UploadTests()
        {
            Directory.CreateDirectory(_dir);
            _regedit = new Regedit(_path);
            SettingsBase.Regedit = _regedit;
            _options = new Options(_regedit);
            global::GlobalSettings.GlobalSettings.Init(new global::GlobalSettings.GlobalInfo());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_dir, "data"));
            string store = new FileDataStore(GoogleWebAuthorizationBroker.Folder).FolderPath;
            File.WriteAllText(Path.Combine(store, "Google.Apis.Auth.OAuth2.Responses.TokenResponse-user"),
                "{\"access_token\":\"token\",\"token_type\":\"Bearer\",\"expires_in\":3600,\"refresh_token\":\"refresh\",\"Issued\":\""
                + DateTime.Now.ToString("o") + "\",\"IssuedUtc\":\"" + DateTime.UtcNow.ToString("o") + "\"}");
            _clip = Path.Combine(_dir, "clip.avi");
            File.WriteAllBytes(_clip, new byte[16]);
            JoinSettings.Join = false;
            Track.Tracks.Clear();
        }

        public void Dispose()
        {
            Track.Tracks.Clear();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldData);
            Registry.CurrentUser.DeleteSubKeyTree(_path, false);
            Directory.Delete(_dir, true);
        }

        private UploadManager StartUpload(VideoTrack track)
        {
            Track.Tracks.Add(track);
            var settings = new YouTubeSettings();
            var downloader = new Downloader(settings, _options, new ApplicationSettings(_regedit), new global::Analytics.Analytics(true, new IAnalyticsSender[0], null));
            var manager = new UploadManager(settings, new LogoJoiner(null), new WatermarkService("MiroVia"), _options, () => false, new TempFolderManager(_options),
                null, new ApplicationSettings(_regedit), downloader);
            Assert.True(manager.Upload());
            // these jobs are looked at, not run: the converter is stopped at once
            manager.Converter.Close();
            return manager;
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        [Fact]
        public void AVideoLongerThanYouTubeTakesIsSplitIntoPartsOfOnePlaylist()
        {
            MediaSource media = new MediaSourceFile();
            media.Open(_clip);
            media.DurationOriginal = TimeSpan.FromHours(25).Ticks / 10;
            var track = new VideoTrack { FileName = _clip, Title = "long", Duration = TimeSpan.FromHours(25), OriginalDuration = TimeSpan.FromHours(25), MediaSource = media };
            UploadManager manager = StartUpload(track);

            Assert.Equal(new[] { "long", "Part 1", "Part 2", "Part 3" }, manager.TrackManagers.Select(t => t.Name));
            Assert.True(manager.TrackManagers[0].IsPlayList);
            Assert.Equal(TimeSpan.FromHours(5), manager.TrackManagers[3].Duration);
            var parts = manager.Converter.SourceQueue;
            Assert.Equal(new[] { 10L, 10L, 5L }, parts.Select(s => s.Duration / 3600000000L));
            Assert.All(parts, s => Assert.Equal("long", s.Playlist));
            // Part 2 keeps hours 10 to 20 of the file.
            Assert.Equal(0, parts[1].DelInterval.Source2Result(TimeSpan.FromHours(10).Ticks / 10));
            Assert.Equal(TimeSpan.FromHours(10).Ticks / 10, parts[1].DelInterval.Source2Result(TimeSpan.FromHours(25).Ticks / 10));
        }

        [Fact]
        public void TheLoginIsRefusedForADvdAndAMissingFileIsNotUploaded()
        {
            var track = new VideoTrack { FileName = _clip, Title = "clip", Duration = TimeSpan.FromMinutes(1), RotateMode = FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG };
            UploadManager manager = StartUpload(track);

            Track.Tracks.Add(new DVDTitleTrack { Title = "title 1" });
            Assert.Equal(YouTubeLoginResult.DVDFailed, manager.NewYoutubeLogin());

            manager.Converter.SourceQueue[0].State = OperationState.Finished;
            manager.Converter.ConvertFinishedCall(0);
            Assert.Equal(ProcessState.ErrorUpload, manager.TrackManagers[0].State);
            Assert.Equal(OperationState.Error, manager.Uploader.State);
        }

        /// <summary>
        /// The UI thread's queue, as the program's dispatcher keeps it: the uploader posts its callbacks to it, and they run when the test thread drains it.
        /// </summary>
        private class UiThread : SynchronizationContext
        {
            private readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
            public override void Post(SendOrPostCallback callback, object state) => _posted.Enqueue(() => callback(state));
            public void Run() { while (_posted.TryDequeue(out var action)) action(); }
        }

        /// <summary>
        /// The files uploaded from the Youtube entry, each a minute of a clip (cut from two minutes when edited, so converted first),
        /// until the progress window ends; the converter polls as its timer would.
        /// </summary>
        private ConversionSuperSpeedPackProgressViewModel UploadFromTheYoutubeEntry(bool edited, params string[] titles)
        {
            return UploadFromTheYoutubeEntry(edited, mainViewModel => { }, titles);
        }

        /// <summary>The files, then what paste adds in the main window.</summary>
        private ConversionSuperSpeedPackProgressViewModel UploadFromTheYoutubeEntry(bool edited, Action<MainViewModel> paste, params string[] titles)
        {
            var navigator = new RecordingNavigator();
            var mainViewModel = new AppServices(_regedit).CreateMainViewModel(navigator, null);
            foreach (var title in titles)
            {
                string file = Path.Combine(_dir, title + ".avi");
                File.Copy(OneClipJobTestBase.MediaClip, file);
                Track.Tracks.Add(new VideoTrack { FileName = file, Title = title, Duration = TimeSpan.FromMinutes(1), OriginalDuration = TimeSpan.FromMinutes(edited ? 2 : 1) });
            }
            paste(mainViewModel);
            File.Delete(Path.Combine(_dir, "gone.avi"));
            var ui = new UiThread();
            SynchronizationContext.SetSynchronizationContext(ui);
            try
            {
                mainViewModel.ChooseFormat("Youtube");
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(null);
            }

            var window = Assert.IsType<ConversionSuperSpeedPackProgressViewModel>(navigator.Shown.Single());
            var converter = ((UploadManager)window.Manager).Converter;
            WaitFor(() => { converter.CheckConvertStatus(null, EventArgs.Empty); ui.Run(); window.CheckProgress(null, EventArgs.Empty); return window.IsCompleted; });
            converter.Close();
            return window;
        }

        [Fact]
        public void TheYoutubeEntrySignsInAndUploadsEachFileToItsOwnVideo()
        {
            var window = UploadFromTheYoutubeEntry(false, "first", "second");

            Assert.Equal(ProcessState.Uploaded, window.Manager.State);
            var links = window.Manager.TrackManagers.Select(t => t.FileName).ToList();
            Assert.All(links, link => Assert.StartsWith("http://www.youtube.com/watch?v=", link));
            Assert.Equal(2, links.Distinct().Count());
        }

        /// <summary>A join of two files too long together for one video: each is converted alone and uploaded.</summary>
        [Fact]
        public void AJoinTooLongForOneVideoConvertsAndUploadsEachFileAlone()
        {
            var window = UploadFromTheYoutubeEntry(true, mainViewModel =>
            {
                JoinSettings.Join = true;
                Track.Tracks.ForEach(track => track.Duration = TimeSpan.FromHours(6));
            }, "first", "second");

            Assert.Equal(ProcessState.Uploaded, window.Manager.State);
        }

        [Fact]
        public void AFileGoneBeforeTheUploadEndsItsRowInErrorAndTheWindowEnds()
        {
            var window = UploadFromTheYoutubeEntry(false, "first", "gone");

            var rows = window.Manager.TrackManagers;
            Assert.Equal(ProcessState.ErrorUpload, rows.Single(row => row.Name == "gone").State);
            Assert.StartsWith("http://www.youtube.com/watch?v=", rows.Single(row => row.Name == "first").FileName);
        }

        [Fact]
        public void ADroppedFileIsUploadedAsItIsWithoutAConversion()
        {
            string file = Path.Combine(_dir, "dropped.avi");
            File.Copy(OneClipJobTestBase.MediaClip, file);
            new MainViewModel(_regedit, new Dictionary<string, SettingsBase>(), null, null, null, null, new ProjectTests.Rows()).AddFiles(new[] { file });

            var window = UploadFromTheYoutubeEntry(false);

            Assert.Empty(((UploadManager)window.Manager).Converter.SourceQueue);
            Assert.StartsWith("http://www.youtube.com/watch?v=", window.Manager.TrackManagers.Single().FileName);
        }

        [Fact]
        public void ThreeEditedFilesAreEachConvertedThenUploaded()
        {
            var window = UploadFromTheYoutubeEntry(true, "first", "second", "third");

            Assert.Equal(ProcessState.Uploaded, window.Manager.State);
            Assert.All(window.Manager.TrackManagers, row => Assert.Equal(ProcessState.Uploaded, row.State));
        }

        [Fact]
        public void AFailedConversionEndsTheWindow()
        {
            var window = UploadFromTheYoutubeEntry(true, "gone");

            Assert.Equal(ProcessState.ErrorConversion, window.Manager.State);
        }

        /// <summary>A pasted address gone by the time it is downloaded, and answered late: the file's upload has ended, the window ends with the failed download.</summary>
        [Fact]
        public void ADownloadFailingAfterTheLastUploadEndsTheWindow()
        {
            // the row comes on the parser's thread
            SynchronizationContext.SetSynchronizationContext(null);
            bool gone = false;
            var clip = File.ReadAllBytes(OneClipJobTestBase.MediaClip);
            using (var server = new LocalHttpServer(r => gone ? Late() : (200, clip)))
            {
                var window = UploadFromTheYoutubeEntry(false, mainViewModel =>
                {
                    mainViewModel.AddFiles(new[] { server.Address + "video/late.mp4" });
                    WaitFor(() => Track.Tracks.Count == 2);
                    gone = true;
                }, "first");

                var rows = window.Manager.TrackManagers;
                Assert.Equal(ProcessState.ErrorDownload, rows.Single(row => row.Name == "late").State);
                Assert.Equal(ProcessState.Uploaded, rows.Single(row => row.Name == "first").State);
            }
        }

        /// <summary>A pasted page quoting two videos: each download goes up as it is.</summary>
        [Fact]
        public void TwoPastedVideosAreUploaded()
        {
            // the rows come one at a time, as on the program's UI thread, on the parsers' threads
            SynchronizationContext.SetSynchronizationContext(new WebJobTests.ListThread());
            using (var server = WebJobTests.GalleryServer())
            {
                var window = UploadFromTheYoutubeEntry(false, mainViewModel =>
                {
                    mainViewModel.AddFiles(new[] { server.Address + "gallery" });
                    WaitFor(() => Track.Tracks.Count == 2);
                });

                Assert.Equal(ProcessState.Uploaded, window.Manager.State);
                var rows = window.Manager.TrackManagers;
                Assert.Equal(new[] { "fireworks", "harbour" }, rows.Where(row => row.State == ProcessState.Uploaded).Select(row => row.Name).OrderBy(name => name));
                Assert.All(rows, row => Assert.StartsWith("http://www.youtube.com/watch?v=", row.FileName));
            }
        }

        private static (int, byte[]) Late()
        {
            Thread.Sleep(1000);
            return (404, new byte[0]);
        }

        [Fact]
        public void AnEditedVideoIsConvertedForYouTubeThenUploadedAndItsTempFileDeleted()
        {
            var window = UploadFromTheYoutubeEntry(true, "edited");

            var row = window.Manager.TrackManagers.Single();
            Assert.Equal(OperationState.Finished, ((UploadManager)window.Manager).Converter.SourceQueue.Single().State);
            Assert.Equal(ProcessState.Uploaded, row.State);
            Assert.StartsWith("http://www.youtube.com/watch?v=", row.FileName);
            Assert.Empty(Directory.GetFiles(Options.Instance.TempFolder, "edited*"));
        }
    }
}
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using FMMediaSourceLib;
using FMTransformBaseLib;
using Microsoft.Win32;
using VideoConverter.Models;
using VideoConverter.Tests.Helpers;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.TrackViewModels;
using Xunit;
using Regedit = Common.Tools.Regedit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class ProjectTests : IDisposable
    {
        private readonly string _key = @"Software\VideoConverter.Tests.Project." + Guid.NewGuid().ToString("N");
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _projectName = "Tests " + Guid.NewGuid().ToString("N");
        private readonly Regedit _regedit;
        private readonly AppServices _services;

        public ProjectTests()
        {
            _regedit = new Regedit(_key);
            Directory.CreateDirectory(_folder);
            _services = new AppServices(_regedit);
            Track.Tracks.Clear();
        }

        public void Dispose()
        {
            WorkingProject.RemoveProject(_projectName);
            Track.Tracks.Clear();
            SettingsBase.CurrentFormat = null;
            JoinSettings.Join = false;
            Registry.CurrentUser.DeleteSubKeyTree(_key, false);
            Directory.Delete(_folder, true);
        }

        private string NewFile(string name)
        {
            var path = Path.Combine(_folder, name);
            File.WriteAllText(path, name);
            return path;
        }

        private string NewClip(string name)
        {
            var path = Path.Combine(_folder, name);
            File.Copy(OneClipJobTestBase.MediaClip, path);
            return path;
        }

        private MainViewModel NewMainViewModel()
        {
            var settingsList = new Dictionary<string, SettingsBase> { { "MP4", new FormatSettings("MP4") } };
            return new MainViewModel(_regedit, settingsList, null, null, null, null, new Rows());
        }

        /// <summary>A new session that restores the saved one, as the start does after a crash.</summary>
        private MainViewModel Restarted()
        {
            var mainViewModel = NewMainViewModel();
            WorkingProject.LoadProject(_projectName);
            return mainViewModel;
        }

        /// <summary>The track list's rows without their pictures (the rows' images need WPF, which Mono lacks).</summary>
        internal class Rows : TrackViewModelFactory
        {
            public Rows() : base(null, null, null)
            {
            }

            public override TrackViewModel Create(Track track)
            {
                return new Row(track);
            }
        }

        internal class Row : TrackViewModel
        {
            public Row(Track track) : base(track, false, null, null, null, null, null, null, null, null)
            {
            }

            protected override void Edit()
            {
            }
        }

        private static void WaitForTracks(MainViewModel mainViewModel, int count)
        {
            for (int i = 0; i < 200 && mainViewModel.Tracks.Count < count; i++)
                Thread.Sleep(50);
        }

        [Fact]
        public void AProjectRestoresEachKindOfTrackTheFormatAndTheOptions()
        {
            var mainViewModel = NewMainViewModel();
            var video = new VideoTrack { Title = "holiday", RotateMode = FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG, IsEdited = true };
            video.MediaSource = new MediaSourceFile();
            video.MediaSource.Open(NewClip("holiday.avi"));
            MediaSource dub = new MediaSourceFile();
            dub.Open(NewClip("dub.mp3"));
            video.CollectionAudioProps.Add(dub);
            video.Subtitles.AddExternalSubtitles(NewFile("holiday.srt"));
            video.Subtitles.SelectedIndex = 0;
            video.DeleteInterval = new DeleteInterval();
            video.DeleteInterval.AddInterval(2000, 5000);
            video.DeleteInterval.AddInterval(7000, 9000);
            mainViewModel.TrackOpenedEvent(video);

            var audio = new AudioTrack { Title = "song", IsImageVisualization = true, ImageFileName = NewFile("cover.png") };
            audio.MediaSource = new MediaSourceFile();
            audio.MediaSource.Open(NewClip("song.mp3"));
            mainViewModel.TrackOpenedEvent(audio);

            var slideShow = new SlideShowTrack { Title = "photos", Interval = TimeSpan.FromSeconds(2.5), Panoram = true, IsAudio = true };
            foreach (var name in new[] { "1.png", "2.png" })
            {
                using (var picture = new System.Drawing.Bitmap(4, 3))
                    picture.Save(Path.Combine(_folder, name));
                slideShow.ImageFileNameList.Add(Path.Combine(_folder, name));
            }
            slideShow.AudioFileNameCollection.Add(NewFile("music.mp3"));
            slideShow.AudioFileName = slideShow.AudioFileNameCollection[0];
            mainViewModel.PhotoProjectOpenedEvent(slideShow);

            var dvd = new DVDTitleTrack { DVDFolder = _folder, TitleID = 3, Title = "film", DeleteInterval = new DeleteInterval() };
            mainViewModel.DVDProjectOpenedEvent(dvd);

            mainViewModel.ChooseFormat("MP4");
            ((FormatSettings)mainViewModel.SettingsList["MP4"]).PresetIndex = 2;
            ConverterOptions.Instance.ProxyEnabled = true;
            ConverterOptions.Instance.Proxy = new Proxy("127.0.0.1", 3128) { AuthorizationRequired = true, Login = "me" };
            JoinSettings.Join = true;

            using (var server = new LocalHttpServer(r => (200, "media")))
            {
                var url = server.Address + "video/clip.mp4";
                mainViewModel.ParseManager.Parse(url, false, mainViewModel.URLOpenedEvent);
                WaitForTracks(mainViewModel, 5);
                WorkingProject.SaveProject(_projectName);

                // A new session: another list, other settings and options; the start restores the saved one.
                Track.Tracks.Clear();
                ConverterOptions.Instance.Proxy = new Proxy(string.Empty, 0);
                ConverterOptions.Instance.ProxyEnabled = false;
                JoinSettings.Join = false;
                mainViewModel = Restarted();
                WaitForTracks(mainViewModel, 5);

                var tracks = mainViewModel.Tracks.Cast<TrackViewModel>().Select(row => row.Track).ToList();
                Assert.Equal(new[] { "holiday", "song", "photos", "film", "clip" }, tracks.Select(t => t.Title));
                Assert.Equal(tracks, Track.Tracks);

                var restoredVideo = (VideoTrack)tracks[0];
                Assert.Equal(Path.Combine(_folder, "holiday.avi"), restoredVideo.FileName);
                Assert.Equal(FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG, restoredVideo.RotateMode);
                Assert.True(restoredVideo.IsEdited);
                Assert.Equal(Path.Combine(_folder, "dub.mp3"), restoredVideo.CollectionAudioProps.OfType<MediaSourceFile>().Single().FileName);
                Assert.Equal(new[] { Path.Combine(_folder, "holiday.srt") }, restoredVideo.Subtitles.GetExternalSubtitlesFilenames());
                Assert.Equal(0, restoredVideo.Subtitles.SelectedIndex);
                Assert.Equal(5000, restoredVideo.DeleteInterval.Source2Result(10000));

                var restoredAudio = (AudioTrack)tracks[1];
                Assert.True(restoredAudio.IsImageVisualization);
                Assert.Equal(Path.Combine(_folder, "cover.png"), restoredAudio.ImageFileName);

                var restoredSlideShow = (SlideShowTrack)tracks[2];
                Assert.Equal(2, restoredSlideShow.ImageFileNameList.Count);
                Assert.Equal(TimeSpan.FromSeconds(2.5), restoredSlideShow.Interval);
                Assert.True(restoredSlideShow.Panoram && restoredSlideShow.IsAudio);
                Assert.Equal(Path.Combine(_folder, "music.mp3"), restoredSlideShow.AudioFileName);

                Assert.Equal(3, ((DVDTitleTrack)tracks[3]).TitleID);
                Assert.Equal(url, ((URLTrackBase)tracks[4]).URLPath);
            }

            Assert.Equal(2, ((FormatSettings)mainViewModel.SettingsList["MP4"]).PresetIndex);
            Assert.True(ConverterOptions.Instance.ProxyEnabled);
            Assert.Equal(3128, ConverterOptions.Instance.Proxy.Port);
            Assert.Equal("me", ConverterOptions.Instance.Proxy.Login);
            Assert.True(JoinSettings.Join);
        }

        [Fact]
        public void DroppedFilesAndAnAddressJoinTheListByTheirKind_AndRemoveAllEmptiesIt()
        {
            var mainViewModel = NewMainViewModel();
            var pictures = new[] { "1.png", "2.JPG" }.Select(name => Path.Combine(_folder, name)).ToList();
            foreach (var picture in pictures)
            {
                using (var bitmap = new System.Drawing.Bitmap(4, 3))
                    bitmap.Save(picture);
            }

            using (var server = new LocalHttpServer(r => (200, "media")))
            {
                var url = server.Address + "video/clip.mp4";
                // Pasted text: a quoted path and an address on two lines, and a line that is no path; a file with no media is skipped.
                mainViewModel.AddFiles(new[] { pictures[0], "\"" + OneClipJobTestBase.MediaClip + "\"\r\n" + url + "\n<no path>", pictures[1], Path.Combine(_folder, "gone.avi"), NewFile("notes.avi"), null });
                WaitForTracks(mainViewModel, 3);

                var rows = mainViewModel.Tracks.Cast<TrackViewModel>().ToList();
                var tracks = rows.Select(row => row.Track).ToList();
                Assert.Equal(3, tracks.Count);
                Assert.Equal(tracks, Track.Tracks);
                var clip = rows.Single(row => row.Track is VideoTrack);
                Assert.Equal(OneClipJobTestBase.MediaClip, ((VideoTrack)clip.Track).FileName);
                Assert.Equal("clip", clip.Title);
                Assert.Equal("0:00:01", clip.Duration);
                Assert.Equal("64x48", clip.VideoProps);
                Assert.Equal(pictures, tracks.OfType<SlideShowTrack>().Single().ImageFileNameList);
                Assert.Equal(url, tracks.OfType<URLTrackBase>().Single().URLPath);
            }

            mainViewModel.RemoveAllTracks();
            Assert.Empty(mainViewModel.Tracks);
            Assert.Empty(Track.Tracks);
        }

        [Fact]
        public void ARestoredCutTrackKeepsItsCutLengthAndItsSourcePlaysTheCut()
        {
            var mainViewModel = NewMainViewModel();
            mainViewModel.AddFiles(new[] { NewClip("interview.avi") });
            var interview = (VideoTrack)Track.Tracks.Single();
            interview.Cut(TimeSpan.FromMilliseconds(200), TimeSpan.FromMilliseconds(500));
            WorkingProject.SaveProject(_projectName);

            Track.Tracks.Clear();
            var restored = (VideoTrack)Restarted().Tracks.Cast<TrackViewModel>().Single().Track;
            Assert.Equal(interview.Duration, restored.Duration);
            Assert.Equal(200000, restored.MediaSource.GetDeleteInterval().Source2Result(500000));
        }

        [Fact]
        public void ATrackWhoseFileIsGoneIsLeftOutAndABrokenFileGivesAnEmptySession()
        {
            var mainViewModel = NewMainViewModel();
            foreach (var name in new[] { "kept.avi", "gone.avi" })
            {
                var video = new VideoTrack { Title = name, MediaSource = new MediaSourceFile() };
                video.MediaSource.Open(NewClip(name));
                mainViewModel.TrackOpenedEvent(video);
            }
            mainViewModel.ChooseFormat("MP4");
            WorkingProject.SaveProject(_projectName);
            File.Delete(Path.Combine(_folder, "gone.avi"));

            Track.Tracks.Clear();
            mainViewModel = Restarted();
            Assert.Equal(new[] { "kept.avi" }, mainViewModel.Tracks.Cast<TrackViewModel>().Select(row => row.Title));

            Track.Tracks.Clear();
            var path = Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Dravoto\\MiroVia\\Projects\\"), "Tests*")
                .Single(p => p.Contains(_projectName));
            File.WriteAllText(path, "<WorkingProject><Track");
            Assert.Empty(Restarted().Tracks);
        }

        [Fact]
        public void ASessionWhoseOutputFoldersAreAllGoneIsStillSaved()
        {
            foreach (var name in new[] { "OutputDirectory", "OutputPath1", "OutputPath2" })
                _regedit.SetValue(name, Path.Combine(_folder, "gone"));
            var mainViewModel = NewMainViewModel();
            var video = new VideoTrack { Title = "kept.avi", MediaSource = new MediaSourceFile() };
            video.MediaSource.Open(NewClip("kept.avi"));
            mainViewModel.TrackOpenedEvent(video);
            mainViewModel.ChooseFormat("MP4");

            WorkingProject.SaveProject(_projectName);

            Track.Tracks.Clear();
            Assert.Equal(new[] { "kept.avi" }, Restarted().Tracks.Cast<TrackViewModel>().Select(row => row.Title));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using FMMediaSourceLib;
using FMTransformBaseLib;
using VideoConverter.Tests.Helpers;
using WelroTo;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    /// <summary>
    /// The editors' models (a video track's cuts and rotation, a slide show's pictures and song) as MP4 jobs hand them to the
    /// engine, whose stand-in writes the files it was given one after another.
    /// </summary>
    [Collection("Serial")]
    public class EditorsTests : OneClipJobTestBase
    {
        private string Picture(string name, int width)
        {
            string picture = Path.Combine(_dir, name);
            using (var bitmap = new Bitmap(width, 3))
                bitmap.Save(picture, ImageFormat.Png);
            return picture;
        }

        private static SlideShowTrack SlideShow(params string[] pictures)
        {
            var slideShow = new SlideShowTrack { Title = "holiday" };
            slideShow.AddPhotos(pictures.ToList(), out _);
            Track.Tracks.Clear();
            Track.Tracks.Add(slideShow);
            return slideShow;
        }

        /// <summary>
        /// The MP4 job of the start's menu run to its end.
        /// </summary>
        private ConvertSource Converted()
        {
            var window = ConvertFromMenu("MP4");
            for (int i = 0; i < 10 && window.State != ProcessState.Finished; i++)
                Poll(window.Manager);
            Assert.Equal(ProcessState.Finished, window.State);
            return ((ConvertManager)window.Manager).Converter.SourceQueue[0];
        }

        /// <summary>
        /// The MP4 job of the start's menu as the engine holds it (its end leaves the tracks' sources as it found them).
        /// </summary>
        private ConvertSource Running()
        {
            var window = ConvertFromMenu("MP4");
            Poll(window.Manager);
            return ((ConvertManager)window.Manager).Converter.SourceQueue[0];
        }

        /// <summary>
        /// The files one after another, then the program's logo that the unlicensed job joins after them.
        /// </summary>
        private static byte[] Branded(params string[] files)
        {
            return files.Concat(new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logo.png") }).SelectMany(File.ReadAllBytes).ToArray();
        }

        [Fact]
        public void ACutAndARotationOfTheVideoReachTheEngine()
        {
            var video = (VideoTrack)Track.Tracks[0];
            video.Cut(TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(5));
            video.RotateMode = FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG;

            var converted = Running();

            // the branded job's join holds the converted source first
            var source = (MediaSource)((MediaSourceJoinClass)converted.MediaSourceJoin).Sources[0].Source;
            Assert.Equal(7000000, converted.Duration);
            Assert.Equal(2000000, source.GetDeleteInterval().Source2Result(5000000));
            var transforms = (TransformQueueClass)source.GetTrackTransform(16, 0);
            Assert.Equal((int)FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG, ((TransformRotateClass)transforms.GetAt(1)).RotateMode);
        }

        [Fact]
        public void ASlideShowWithASongConvertsWithBothPicturesAndTheSongRepeatedToTheirLength()
        {
            SlideShowTrack slideShow = SlideShow(Picture("a.png", 4), Picture("b.png", 5));
            string song = Path.Combine(_dir, "song.wav");
            SilentWave.Write(song, 8000, 4 * 8000);
            slideShow.AudioFileName = song;
            slideShow.IsAudio = true;

            ConvertSource source = Converted();

            Assert.Equal(Branded(slideShow.ImageFileNameList[0], slideShow.ImageFileNameList[1], song, song, song), File.ReadAllBytes(source.OutputPath));
            Assert.Equal("AAC", source.AudioFormat.CodecBSTR);
        }

        [Fact]
        public void AnAudioRowConvertsWithItsPictureOrItsVisualisationAtTheOutputFrame_WatermarkedOnceEachTime()
        {
            string song = Path.Combine(_dir, "song.wav");
            SilentWave.Write(song, 8000, 8000);
            var audio = new AudioTrack { FileName = song, Title = "song", Duration = TimeSpan.FromSeconds(1), ImageFileName = Picture("cover.png", 4) };
            Track.Tracks.Clear();
            Track.Tracks.Add(audio);

            ConvertSource source = Converted();

            Assert.Equal(Branded(audio.ImageFileName, song), File.ReadAllBytes(source.OutputPath));
            var picture = (FormatCodecVideo)((MediaSource)((MediaSourceJoinClass)source.MediaSourceJoin).Sources[0].Source).GetTrackCodecFormat(16, 0);
            Assert.Equal(new[] { 1280, 720 }, new[] { source.VideoFormat.Width, source.VideoFormat.Height });
            Assert.Equal(new[] { 1280, 720 }, new[] { picture.Width, picture.Height });

            audio.IsImageVisualization = false;
            source = Running();

            var visualization = (TransformVisualisation2Class)audio.MediaSource.GetTrackTransform(32, 0);
            Assert.Same(source.VideoFormat, visualization.FormatVideo);
            Assert.Equal(audio.VisualisationPreset, visualization.GetActivePreset());
            var video = (MediaSource)((MediaSourceJoinClass)source.MediaSourceJoin).Sources[0].Source;
            Assert.Equal(1, ((TransformQueueClass)video.GetTrackTransform(16, 0)).GetCount());
        }

        [Fact]
        public void AnAudioRowWithNoPictureConvertsWithABlankPictureAtTheOutputFrame()
        {
            string song = Path.Combine(_dir, "song.wav");
            SilentWave.Write(song, 8000, 8000);
            Track.Tracks.Clear();
            Track.Tracks.Add(new AudioTrack { FileName = song, Title = "song", Duration = TimeSpan.FromSeconds(1) });

            ConvertSource source = Converted();

            var picture = (FormatCodecVideo)((MediaSource)((MediaSourceJoinClass)source.MediaSourceJoin).Sources[0].Source).GetTrackCodecFormat(16, 0);
            Assert.Equal(new[] { 1280, 720 }, new[] { picture.Width, picture.Height });
        }

        [Fact]
        public void AJobAfterAVisualisedOneHandsTheSoundOnWithoutTheVisualisation()
        {
            string song = Path.Combine(_dir, "song.wav");
            SilentWave.Write(song, 8000, 8000);
            var audio = new AudioTrack { FileName = song, Title = "song", Duration = TimeSpan.FromSeconds(1), IsImageVisualization = false };
            Track.Tracks.Clear();
            Track.Tracks.Add(audio);
            Converted();

            var window = ConvertFromMenu("MP3");
            Poll(window.Manager);

            Assert.Null(audio.MediaSource.GetTrackTransform(32, 0));
            window.Close();
        }

        [Fact]
        public void PicturesAddedAndRemovedInTheSlideShowAreWhatIsConverted()
        {
            SlideShowTrack slideShow = SlideShow(Picture("a.png", 4), Picture("b.png", 5));
            string c = Picture("c.png", 6);
            slideShow.AddPhotos(new List<string> { c }, out _);
            slideShow.RemovePhoto(slideShow.ImageFileNameList[0]);

            ConvertSource source = Converted();

            Assert.Equal(Branded(Path.Combine(_dir, "b.png"), c), File.ReadAllBytes(source.OutputPath));
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Common.Presets;
using ConverterCommon.DataConverters;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using FMMediaSourceLib;
using FMTransformBaseLib;
using WelroTo;

namespace ConverterCommon.Models
{
    /// <summary>
    /// The converter base's media preparation: tracks opened with their edits, joins, frame
    /// resizing, visualisations and the engine's decoding acceleration.
    /// </summary>
    public abstract partial class ConverterBase
    {
        private List<object> _preparedSources = new List<object>();

        /// <summary>
        /// Raised when the decoding technology (acceleration) of a source is set.
        /// </summary>
        public event Action<int> ConversionTechnologyChanged;

        protected ITempFolderManager TempFolderManager
        {
            get { return _tempFolderManager; }
        }

        /// <summary>
        /// The blank picture of an audio track without one, in the job's temp folder.
        /// </summary>
        protected string _tmpNoImagePath
        {
            get { return Path.Combine(_options?.TempFolder ?? string.Empty, "NoImage.png"); }
        }

        public void ConversionTechnologyChangedCall(int sourceIndex)
        {
            ConversionTechnologyChanged?.Invoke(sourceIndex);
        }

        /// <summary>
        /// A track as the engine converts it: its file (a downloaded track's open source) with its
        /// cuts and rotation; a slide show built from its pictures and soundtrack; an audio track with its picture for a
        /// video output.
        /// </summary>
        public virtual MediaSourceStreams OpenEditedSource(Track track, Preset preset)
        {
            var slideShow = track as SlideShowTrack;
            if (slideShow != null)
                return OpenEditedSource(slideShow, preset);
            if (track.MediaSource == null)
            {
                string fileName = (track as VideoTrack)?.FileName ?? (track as AudioTrack)?.FileName;
                MediaSource source = new MediaSourceFile();
                if (fileName == null || source.Open(fileName) != 0)
                    throw new IOException("Source can't be opened: " + fileName);
                track.MediaSource = source;
            }
            var video = track as VideoTrack;
            if (video?.DeleteInterval != null)
                track.MediaSource.SetDeleteInterval(video.DeleteInterval);
            // the track's source keeps no transform of an earlier job (its watermark): only the rotation
            track.MediaSource.SetTrackTransform(16, 0, video?.RotateMode > FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_0_DEG
                ? new TransformRotate { RotateMode = (int)video.RotateMode } : null);
            var audio = track as AudioTrack;
            if (audio != null && SettingsBase.CurrentFormat != "MP3")
                return OpenEditedSource(audio);
            return track.MediaSource as MediaSourceStreams;
        }

        /// <summary>
        /// An audio track as a video output takes it, at the output frame: its sound with the editor's picture (kept
        /// still for the sound's length; a blank one when none is chosen or it can't be opened), or with the
        /// visualisation the sound draws.
        /// </summary>
        public virtual MediaSourceStreams OpenEditedSource(AudioTrack track)
        {
            FormatCodecVideo frame = GetOutputVideoFormat();
            var reader = new MediaSourceSyncReader();
            reader.AddTrack(32, 0, track.MediaSource, 0);
            TransformVisualisation2 visualization = null;
            if (!track.IsImageVisualization)
            {
                visualization = new TransformVisualisation2();
                visualization.Init(frame, 0, track.VisualisationPreset);
                reader.AddTrack(16, 0, track.MediaSource, 0);
            }
            track.MediaSource.SetTrackTransform(32, 0, visualization);
            MediaSourceImage picture = new MediaSourceImage();
            if (track.IsImageVisualization && (picture.Open(track.ImageFileName) == 0 || picture.Open(NoImage()) == 0))
            {
                picture.PanoramaEnabled = 0;
                picture.DurationOriginal = ((IMediaSourceStreams)track.MediaSource).Duration;
                if (frame != null)
                    picture.SetSizeBySampleAspect(frame.Width, frame.Height, 1, 1);
                reader.AddTrack(16, 0, picture, 0);
            }
            return reader;
        }

        /// <summary>
        /// The blank 64x36 picture, written once to _tmpNoImagePath.
        /// </summary>
        private string NoImage()
        {
            if (!File.Exists(_tmpNoImagePath))
            {
                try
                {
                    using (var bitmap = new System.Drawing.Bitmap(64, 36))
                        bitmap.Save(_tmpNoImagePath, System.Drawing.Imaging.ImageFormat.Png);
                }
                catch (Exception e)
                {
                    _logger.Warn(e, "Can not create no image");
                }
            }
            return _tmpNoImagePath;
        }

        /// <summary>
        /// A slide show as the DVD converter builds it, at the current source's frame: the pictures one after
        /// another with fades (each shown for the interval and its share of the fades), and the chosen soundtrack
        /// repeated to the pictures' length, cut there, fading in and out.
        /// </summary>
        public virtual MediaSourceStreams OpenEditedSource(SlideShowTrack track, Preset preset)
        {
            FormatCodecVideo frame = GetOutputVideoFormat();
            long transition = track.TransitionTimeMillisec * 1000;
            var pictures = new MediaSourceJoin();
            for (int i = 0; i < track.MediaSources.Count; i++)
            {
                MediaSourceImage picture = track.MediaSources[i];
                bool end = i == 0 || i == track.MediaSources.Count - 1;
                picture.DurationOriginal = track.Interval.Convert() + (end ? transition / 2 : transition);
                picture.SetSizeBySampleAspect(frame.Width, frame.Height, 1, 1);
                if (i < track.MediaSources.Count - 1)
                    pictures.Add(picture, FM_TRANSITION.FM_TRANSITION_FADE, transition);
                else
                    pictures.Add(picture, FM_TRANSITION.FM_TRANSITION_NONE, 0);
            }
            var slideShow = new MediaSourceSyncReader();
            slideShow.AddTrack(16, 0, pictures, 0);
            if (string.IsNullOrEmpty(track.AudioFileName) || !track.IsAudio || !File.Exists(track.AudioFileName))
                return slideShow;

            MediaSource song = new MediaSourceFile();
            song.Open(track.AudioFileName);
            MediaSource music = song;
            if (pictures.Duration > song.Duration)
            {
                var repeated = new MediaSourceJoin();
                long count = pictures.Duration / song.Duration + 1;
                for (long i = 0; i < count; i++)
                    repeated.Add(song, FM_TRANSITION.FM_TRANSITION_NONE, 0);
                music = repeated;
            }
            var after = new DeleteInterval();
            after.AddInterval(pictures.Duration + 1, music.Duration);
            music.SetDeleteInterval(after);
            var fadeIn = new TransformAudioFade { VolumeStart = 5, VolumeEnd = 100 };
            fadeIn.SetTimeAction(0, SlideShowTrack.FadeStart.Convert());
            var fadeOut = new TransformAudioFade { VolumeStart = 100, VolumeEnd = 5 };
            fadeOut.SetTimeAction(pictures.Duration - SlideShowTrack.FadeEnd.Convert(), pictures.Duration);
            var fades = new TransformQueue();
            fades.Add(fadeIn);
            fades.Add(fadeOut);
            music.SetTrackTransform(32, 0, fades);
            slideShow.AddTrack(32, 0, music, 0);
            return slideShow;
        }

        /// <summary>
        /// Every track opened with its edits, in the order of Tracks (a join's parts).
        /// </summary>
        protected List<object> PrepareMediaSources()
        {
            _preparedSources = Tracks.Select(track => (object)OpenEditedSource(track, null)).ToList();
            return _preparedSources;
        }

        /// <summary>
        /// The prepared sources of Tracks[firstIndex..lastIndex] one after another, each resized to
        /// the joined video's frame.
        /// </summary>
        protected MediaSourceJoin CreateJoin(FormatCodecVideo videoFormat, int firstIndex, int lastIndex)
        {
            var join = new MediaSourceJoin();
            for (int i = firstIndex; i <= lastIndex && i < _preparedSources.Count; i++)
            {
                var source = _preparedSources[i] as MediaSourceStreams;
                if (videoFormat != null)
                    SetResizeToStreams(source, Stretch.NormalStandard, videoFormat.Width, videoFormat.Height, 1, 1, Rect.Empty);
                join.Add(source, FM_TRANSITION.FM_TRANSITION_NONE, 0);
            }
            return join;
        }

        /// <summary>
        /// Puts a resize to width x height (and the crop) on the video track, after the transforms
        /// already there; nothing when the frame already has that size and no crop is asked.
        /// </summary>
        protected static void SetResizeToStreams(MediaSourceStreams streams, Stretch stretch, int width, int height,
            int sampleAspectX, int sampleAspectY, Rect crop)
        {
            var format = streams?.GetTrackCodecFormat(16, 0) as FormatCodecVideo;
            if (format == null || (crop.IsEmpty && format.Width == width && format.Height == height
                                   && format.AspectX == sampleAspectX && format.AspectY == sampleAspectY))
                return;
            var queue = new TransformQueue();
            var current = streams.GetTrackTransform(16, 0) as TransformBase;
            if (current != null)
                queue.Add(current);
            var resize = new TransformResize();
            resize.SetPadColor(0, 0, 0);
            if (!crop.IsEmpty)
                resize.SetCrop(0, (int)crop.Left, (int)crop.Top, (int)(format.Width - crop.Right), (int)(format.Height - crop.Bottom));
            switch (stretch)
            {
                case Stretch.Cut:
                    resize.SetCrop(100, 0, 0, 0, 0);
                    resize.AspectMode = FM_ASPECT_MODE.FM_ASPECT_NORMAL;
                    break;
                case Stretch.Ignore:
                    resize.AspectMode = FM_ASPECT_MODE.FM_ASPECT_IGNORE;
                    break;
                case Stretch.NormalStandard:
                    resize.AspectMode = FM_ASPECT_MODE.FM_ASPECT_AUTO;
                    break;
                default:
                    resize.AspectMode = FM_ASPECT_MODE.FM_ASPECT_NORMAL;
                    break;
            }
            resize.InitBySampleAspect(width, height, sampleAspectX, sampleAspectY);
            queue.Add(resize);
            streams.SetTrackTransform(16, 0, queue);
        }

        /// <summary>
        /// The track's crop in the picture as it is shown: a quarter turn swaps its sides.
        /// </summary>
        protected static Rect RotatedCrop(VideoTrack track)
        {
            if (track == null || track.FrameCrop.IsEmpty)
                return Rect.Empty;
            Rect crop = track.FrameCrop;
            if (track.RotateMode == FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG || track.RotateMode == FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_270_DEG)
                return new Rect(crop.Top, crop.Left, crop.Height, crop.Width);
            return crop;
        }

        /// <summary>
        /// The engine finds the black borders of the pictures; the stand-in finds none, so
        /// isAutoCrop stays false and the frames are kept.
        /// </summary>
        protected void AutoCropAsync(ref bool isAutoCrop)
        {
            isAutoCrop = false;
        }

        /// <summary>
        /// Draws the pictures of the audio tracks that show a visualisation, at the output frame.
        /// </summary>
        protected void InitVisualizations(FormatCodecVideo videoFormat)
        {
            foreach (AudioTrack track in Tracks.OfType<AudioTrack>().Where(t => !t.IsImageVisualization))
            {
                var visualization = (track.MediaSource as MediaSourceStreams)?.GetTrackTransform(32, 0) as TransformVisualisation2;
                visualization?.Init(videoFormat, 0, track.VisualisationPreset);
            }
        }

        /// <summary>
        /// Decoding acceleration (DXVA) of the sources: as set, or, with automatic acceleration, the
        /// faster one by the engine's speed test. Audio-only (MP3) output takes none.
        /// </summary>
        protected void CalculateAcceleration(ConvertSource convertSource, List<object> sources)
        {
            if (SettingsBase.CurrentFormat == "MP3" || _options == null || (!_options.UseCUDA && !_options.UseDXVA))
                return;
            bool dxva = _options.UseDXVA;
            if (_options.AutoAcceleration)
            {
                var speedTest = new ValviNia.FMSpeedTest();
                speedTest.SetSource(sources.FirstOrDefault());
                speedTest.SetTrackFormat(16, 0, convertSource.VideoFormat);
                speedTest.StartTest(ValviNia.FM_SPEEDTEST_MODE.FM_SPEED_AUTO);
                int resultNoDXVA, resultDXVA;
                speedTest.GetResults(out resultNoDXVA, out resultDXVA);
                dxva = resultDXVA > resultNoDXVA;
            }
            foreach (MediaSourceStreams source in sources.OfType<MediaSourceStreams>())
                source.Acceleration = dxva ? FM_ACCELERATION.FM_ACCELERATION_ON : FM_ACCELERATION.FM_ACCELERATION_OFF;
            ConversionTechnologyChangedCall(CurrentTrackIndex);
        }

        /// <summary>
        /// The tracks' sources lose the cuts, transforms and acceleration the conversion put on them.
        /// </summary>
        protected void RestoreTransformDeleteIntervals()
        {
            foreach (Track track in Tracks.Where(t => t.MediaSource != null))
            {
                if (track is AudioTrack)
                {
                    track.MediaSource.SetTrackTransform(32, 0, null);
                    continue;
                }
                track.MediaSource.SetDeleteInterval(null);
                track.MediaSource.SetTrackTransform(16, 0, null);
                var streams = track.MediaSource as MediaSourceStreams;
                if (streams != null)
                    streams.Acceleration = FM_ACCELERATION.FM_ACCELERATION_OFF;
            }
        }

        protected void CloseURLTrackMediaSources()
        {
            foreach (Track track in Tracks.Where(t => t is URLTrackBase && t.MediaSource != null))
            {
                track.MediaSource.Close();
                track.MediaSource = null;
            }
        }

        /// <summary>
        /// The output container of the preset.
        /// </summary>
        protected FormatFile OutputFormatFile(Preset preset, FormatFile inputFormatFile)
        {
            return new FormatFile { FormatBSTR = preset.FormatFile.Format };
        }

        /// <summary>
        /// The output video of a join: the preset applied to the largest input picture (its index).
        /// </summary>
        public FormatCodecVideo OutputFormatVideo(Preset preset, VideoCodecPreset codecPreset, List<FormatCodecVideo> inputs, out int maxIndex)
        {
            maxIndex = -1;
            for (int i = 0; i < inputs.Count; i++)
            {
                if (inputs[i] != null && (maxIndex == -1 || inputs[i].Width * inputs[i].Height > inputs[maxIndex].Width * inputs[maxIndex].Height))
                    maxIndex = i;
            }
            return OutputPropertiesCalcBase.OutputFormatVideo(preset, codecPreset, maxIndex == -1 ? null : inputs[maxIndex], SettingsBase.CurrentFormat,
                _options != null && _options.UseCUDA);
        }

        /// <summary>
        /// The output audio of a join: the preset applied to the richest input sound (its index).
        /// </summary>
        public FormatCodecAudio OutputFormatAudio(Preset preset, List<FormatCodecAudio> inputs, out int maxIndex)
        {
            maxIndex = -1;
            for (int i = 0; i < inputs.Count; i++)
            {
                if (inputs[i] != null && (maxIndex == -1 || inputs[i].SampleRate * inputs[i].Channels > inputs[maxIndex].SampleRate * inputs[maxIndex].Channels))
                    maxIndex = i;
            }
            return OutputPropertiesCalcBase.OutputFormatAudio(preset, maxIndex == -1 ? null : inputs[maxIndex]);
        }
    }
}

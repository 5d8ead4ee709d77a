using System;
using System.Collections.Generic;
using System.IO;
using FMMediaSourceLib;
using WelroTo;

namespace ConverterCommon.Models.Tracks
{
    /// <summary>
    /// Photos shown one after another, with an optional soundtrack.
    /// </summary>
    public class SlideShowTrack : Track
    {
        public List<string> ImageFileNameList { get; } = new List<string>();

        public static int MaxAudioFilesCount = 3;

        /// <summary>
        /// The soundtrack at CurrentAudioIndex; a new file goes to the front of AudioFileNameCollection, the oldest beyond
        /// MaxAudioFilesCount is dropped.
        /// </summary>
        public string AudioFileName
        {
            get { return AudioFileNameCollection.Count > 0 ? AudioFileNameCollection[CurrentAudioIndex] : null; }
            set
            {
                if (AudioFileNameCollection.Contains(value))
                {
                    CurrentAudioIndex = AudioFileNameCollection.IndexOf(value);
                    return;
                }

                AudioFileNameCollection.Insert(0, value);
                if (AudioFileNameCollection.Count > MaxAudioFilesCount)
                {
                    AudioFileNameCollection.RemoveAt(AudioFileNameCollection.Count - 1);
                }
                CurrentAudioIndex = 0;
            }
        }

        public int CurrentAudioIndex { get; set; }

        public string InitPhotoFileDirectory { get; set; }

        public string InitAudioDirectory { get; set; }

        /// <summary>
        /// Each picture is shown for Interval.
        /// </summary>
        public override TimeSpan Duration
        {
            get { return TimeSpan.FromSeconds(ImageFileNameList.Count * Interval.TotalSeconds); }
            set { }
        }

        public static TimeSpan FadeStart = TimeSpan.FromSeconds(0.5);
        public static TimeSpan FadeEnd = TimeSpan.FromSeconds(1.5);

        public List<MediaSourceImage> MediaSources { get; } = new List<MediaSourceImage>();

        /// <summary>
        /// The slide show's frame: the HD frame at 25 fps, as the pictures' size was capped at it.
        /// </summary>
        public override FormatCodecVideo VideoFormat { get; set; } = new FormatCodecVideo { Width = ConverterBase.HDWidth, Height = ConverterBase.HDHeight, FrameRate = 25 };

        /// <summary>
        /// The chosen soundtrack's sound as its file gives it; none without a soundtrack.
        /// </summary>
        public override FormatCodecAudio AudioFormat
        {
            get
            {
                MediaSource song = new MediaSourceFile();
                if (!IsAudio || !File.Exists(AudioFileName) || song.Open(AudioFileName) != 0)
                    return null;
                var format = song.GetTrackCodecFormat(32, 0) as FormatCodecAudio;
                song.Close();
                return format;
            }
            set { }
        }

        public TimeSpan Interval { get; set; } = TimeSpan.FromSeconds(5);

        public long TransitionTimeMillisec { get; set; } = 1000;

        public bool IsAudio { get; set; }

        /// <summary>
        /// The soundtracks offered for the slideshow; AudioFileName is the chosen one.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> AudioFileNameCollection { get; } = new System.Collections.ObjectModel.ObservableCollection<string>();

        /// <summary>
        /// Pictures are panned across instead of shown still.
        /// </summary>
        public bool Panoram { get; set; }

        /// <summary>
        /// True while the pictures' size (VideoFormat) is still being worked out.
        /// </summary>
        public bool IsSizeCalculating { get; set; }

        /// <summary>
        /// Opens each picture; the files that don't open are given back in errorFileNames.
        /// </summary>
        public void AddPhotos(List<string> fileNames, out List<string> errorFileNames)
        {
            errorFileNames = new List<string>();
            foreach (var fileName in fileNames)
            {
                MediaSourceImage source = new MediaSourceImage();
                if (source.Open(fileName) != 0)
                {
                    errorFileNames.Add(fileName);
                    continue;
                }

                source.PanoramaEnabled = (sbyte)(Panoram ? 1 : 0);
                MediaSources.Add(source);
                ImageFileNameList.Add(fileName);
                CancelCalculateSize();
            }
        }

        /// <summary>
        /// Takes a picture (its first place in the list) out of the slide show.
        /// </summary>
        public void RemovePhoto(string fileName)
        {
            int index = ImageFileNameList.IndexOf(fileName);
            ImageFileNameList.RemoveAt(index);
            MediaSources.RemoveAt(index);
        }

        public void CancelCalculateSize()
        {
            IsSizeCalculating = false;
        }
    }
}

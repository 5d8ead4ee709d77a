using System;
using System.Collections.Generic;
using WelroTo;

namespace ConverterCommon.Models.Tracks
{
    /// <summary>
    /// A source the user added; Tracks holds the job's tracks in the order shown.
    /// </summary>
    public abstract class Track
    {
        public static List<Track> Tracks { get; } = new List<Track>();

        public virtual string Title { get; set; }

        public virtual TimeSpan Duration { get; set; }

        public string OutputFileName { get; set; }

        public bool HasNewCodec { get; set; }

        public virtual FormatCodecVideo VideoFormat { get; set; }

        public virtual FormatCodecAudio AudioFormat { get; set; }

        public FormatCodecVideo VideoFormatWithAspect { get; set; }

        public FormatCodecVideo OutputVideoFormat { get; set; }

        public FormatCodecAudio OutputAudioFormat { get; set; }

        public FMMediaSourceLib.MediaSource MediaSource { get; set; }
    }
}

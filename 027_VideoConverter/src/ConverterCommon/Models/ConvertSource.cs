using System;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using FMMediaSourceLib;
using WelroTo;

namespace ConverterCommon.Models
{
    /// <summary>
    /// One output of a conversion job: the track it is made from, its formats and where it goes.
    /// </summary>
    public class ConvertSource
    {
        public string Name;

        public Track Track { get; set; }

        public OperationState State { get; set; }

        public double Percent { get; set; }

        /// <summary>
        /// Microseconds.
        /// </summary>
        public long Duration { get; set; }

        public virtual string OutputPath { get; set; }

        public virtual FormatCodecVideo VideoFormat { get; set; }

        public virtual FormatCodecAudio AudioFormat { get; set; }

        public virtual FormatFile FormatFile { get; set; }

        public DeleteInterval DelInterval { get; set; }

        /// <summary>
        /// The playlist a part of a split or joined video is uploaded to; null for a whole video.
        /// </summary>
        public string Playlist { get; set; }

        public object MediaSourceJoin { get; set; }

        public DateTime ConversionStartTime { get; set; }

        public DateTime ConversionEndTime { get; set; }
    }
}

using System.Linq;
using System;
using ConverterCommon.Models.Tracks;
using WelroTo;

namespace ConverterCommon.Models.ConvertSettings
{
    /// <summary>
    /// Durations and output sizes of the job's tracks.
    /// </summary>
    public class SizeEstimator
    {
        /// <summary>
        /// Sum of the durations of all tracks.
        /// </summary>
        public static TimeSpan TotalDuration
        {
            get { return Track.Tracks.Aggregate(TimeSpan.Zero, (sum, t) => sum + t.Duration); }
        }

        /// <summary>
        /// Duration of the tracks joined into one output.
        /// </summary>
        public TimeSpan JoinDuration
        {
            get { return TotalDuration; }
        }

        /// <summary>
        /// Bytes of an output with this audio format and video bitrate (bits per second) for this long.
        /// </summary>
        public long FileSize(FormatCodecAudio audioFormat, int videoBitrate, TimeSpan duration)
        {
            long bitrate = videoBitrate + (audioFormat != null ? audioFormat.Bitrate : 0);
            return (long)(bitrate * duration.TotalSeconds / 8);
        }
    }
}

using System;
using Common;
using ConverterCommon.Models.Tracks;

namespace ConverterCommon.Tools
{
    /// <summary>
    /// Names of usage-statistics values; each returns its own name.
    /// </summary>
    public class StatisticKeys
    {
        public static string TaskType
        {
            get { return "TaskType"; }
        }

        public static string FilesCount
        {
            get { return "FilesCount"; }
        }

        public static string TotalDuration
        {
            get { return "TotalDuration"; }
        }

        public static string Join
        {
            get { return "Join"; }
        }

        public static string ConversionFormat
        {
            get { return "ConversionFormat"; }
        }

        /// <summary>
        /// The track's kind as logged: its class name without "Track", upper-cased (VideoTrack gives VIDEO).
        /// </summary>
        public static string TrackToString(Track track)
        {
            string name = track.GetType().Name;
            if (name.EndsWith("Track"))
                name = name.Substring(0, name.Length - "Track".Length);
            return name.ToUpperInvariant();
        }

        /// <summary>
        /// Logs each track of the job: its kind with its duration in tens of seconds.
        /// </summary>
        public static void LogTracks()
        {
            foreach (var track in Track.Tracks)
                StatisticLog.LogValues(TrackToString(track), StatisticTimeSpanToSeconds10(track.Duration));
        }

        /// <summary>
        /// Whole seconds rounded down to tens: 59 s gives 50.
        /// </summary>
        public static int StatisticTimeSpanToSeconds10(TimeSpan time)
        {
            return (int)(time.TotalSeconds / 10) * 10;
        }
    }
}

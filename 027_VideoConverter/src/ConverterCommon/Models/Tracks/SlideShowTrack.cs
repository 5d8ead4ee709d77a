using System;
using System.Collections.Generic;
using FMMediaSourceLib;

namespace ConverterCommon.Models.Tracks
{
    /// <summary>
    /// Photos shown one after another, with an optional soundtrack.
    /// </summary>
    public class SlideShowTrack : Track
    {
        public List<string> ImageFileNameList { get; } = new List<string>();

        public string AudioFileName { get; set; }

        public static TimeSpan FadeStart = TimeSpan.FromSeconds(0.5);
        public static TimeSpan FadeEnd = TimeSpan.FromSeconds(1.5);

        public List<MediaSourceImage> MediaSources { get; } = new List<MediaSourceImage>();

        public TimeSpan Interval { get; set; } = TimeSpan.FromSeconds(5);

        public long TransitionTimeMillisec { get; set; } = 1000;

        public bool IsAudio { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.Windows;
using ConverterCommon.DataConverters;
using ConverterCommon.Models.Subtitles;
using FMMediaSourceLib;
using FMTransformBaseLib;

namespace ConverterCommon.Models.Tracks
{
    /// <summary>
    /// A video file on disk.
    /// </summary>
    public class VideoTrack : Track, IVideoTrack
    {
        public string FileName { get; set; }

        /// <summary>
        /// The file's own length; Duration is the length left after the cuts.
        /// </summary>
        public TimeSpan OriginalDuration { get; set; }

        /// <summary>
        /// The file's audio tracks (their formats), one entry each.
        /// </summary>
        public List<object> CollectionAudioProps { get; } = new List<object>();

        public int CurrentAudioIndex { get; set; }

        public FM_TRANSFORM_ROTATE RotateMode { get; set; }

        public TrackSubtitles Subtitles { get; } = new TrackSubtitles();

        public Rect FrameCrop { get; set; } = Rect.Empty;

        public bool IsFrameCropped { get; set; }

        public bool IsFrameCroppedManually { get; set; }

        /// <summary>
        /// The cuts, in the file's time.
        /// </summary>
        public DeleteInterval DeleteInterval { get; set; }

        /// <summary>
        /// Cuts start..end of the video as it plays (the earlier cuts left out): the cuts, kept in the file's time, go
        /// to a new DeleteInterval that the track's source plays, and Duration loses the cut's length.
        /// </summary>
        public void Cut(TimeSpan start, TimeSpan end)
        {
            DeleteInterval = DeleteInterval?.CreateCopy() ?? new DeleteInterval();
            DeleteInterval.AddInterval(DeleteInterval.Result2Source(start.Convert()), DeleteInterval.Result2Source(end.Convert()));
            MediaSource?.SetDeleteInterval(DeleteInterval);
            Duration -= end - start;
        }
    }
}

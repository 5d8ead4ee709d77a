// Stand-in for the engine's FMMediaSourceLib COM library: tracks taken from other sources and read side by side.
using System.Collections.Generic;
using System.Linq;

namespace FMMediaSourceLib
{
    public class MediaSourceSyncReaderClass : MediaSourceBase, MediaSourceSyncReader
    {
        readonly Dictionary<(int, int), (object Source, int Track)> _tracks = new Dictionary<(int, int), (object, int)>();

        public override long Duration
        {
            get
            {
                long duration = 0;
                foreach (var track in _tracks.Values)
                    duration = System.Math.Max(duration, (track.Source as IMediaSource)?.Duration ?? 0);
                return duration;
            }
        }

        /// <summary>
        /// The files of the sources its tracks come from, video before audio.
        /// </summary>
        public override IEnumerable<string> FileNames
        {
            get { return _tracks.OrderBy(track => track.Key).Select(track => track.Value.Source).Distinct().SelectMany(source => (source as MediaSourceBase)?.FileNames ?? new string[0]); }
        }

        public void AddTrack(int TrackType, int TrackNumber, object pSource, int SourceTrackNumber) { _tracks[(TrackType, TrackNumber)] = (pSource, SourceTrackNumber); }
        public void RemoveTrack(int trackType, int trackNumber) { _tracks.Remove((trackType, trackNumber)); }

        public override object GetTrackCodecFormat(int trackType, int trackIndex)
        {
            (object Source, int Track) track;
            return _tracks.TryGetValue((trackType, trackIndex), out track) ? (track.Source as MediaSource)?.GetTrackCodecFormat(trackType, track.Track) : null;
        }
    }
}

// Stand-in for the engine's FMMediaSourceLib COM library: sources played one after another, overlapping by their transition time.
using System.Collections.Generic;
using System.Linq;

namespace FMMediaSourceLib
{
    public class MediaSourceJoinClass : MediaSourceBase, MediaSourceJoin
    {
        public List<(object Source, FM_TRANSITION Transition, long Time)> Sources { get; } = new List<(object, FM_TRANSITION, long)>();

        public override long Duration
        {
            get
            {
                long duration = 0;
                foreach (var item in Sources)
                    duration += ((item.Source as IMediaSource)?.Duration ?? 0) - item.Time;
                return duration;
            }
        }

        public override IEnumerable<string> FileNames { get { return Sources.SelectMany(item => (item.Source as MediaSourceBase)?.FileNames ?? new string[0]); } }

        public void Add(object source, FM_TRANSITION transition, long transitionTime)
        {
            Sources.Add((source, transition, Sources.Count == 0 ? 0 : transitionTime));
        }

        public override object GetTrackCodecFormat(int trackType, int trackIndex)
        {
            var own = base.GetTrackCodecFormat(trackType, trackIndex);
            if (own != null || Sources.Count == 0)
                return own;
            return (Sources[0].Source as MediaSource)?.GetTrackCodecFormat(trackType, trackIndex);
        }
    }
}

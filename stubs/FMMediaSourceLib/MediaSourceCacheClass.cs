// Stand-in for the engine's FMMediaSourceLib COM library: a read-ahead cache over one source; reads straight through.
namespace FMMediaSourceLib
{
    public class MediaSourceCacheClass : MediaSourceBase, MediaSourceCache, MediaSourceStreams
    {
        MediaSource _source;

        public override long Duration { get { return _source?.Duration ?? 0; } }

        public override System.Collections.Generic.IEnumerable<string> FileNames { get { return (_source as MediaSourceBase)?.FileNames ?? new string[0]; } }

        public void SetSource(object source) { _source = source as MediaSource; }
        public void ThreadStart() { }
        public override void Close() { _source = null; }

        public override object GetTrackCodecFormat(int trackType, int trackIndex) { return _source?.GetTrackCodecFormat(trackType, trackIndex); }
    }
}

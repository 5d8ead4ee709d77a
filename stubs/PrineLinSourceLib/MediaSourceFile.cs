// Stand-in for the engine's PrineLinSourceLib COM media source: hands on to the FMMediaSourceLib file source, whose streams MediaInfo reads.
namespace PrineLinSourceLib
{
    public class MediaSourceFile
    {
        FMMediaSourceLib.MediaSourceFileClass _source = new FMMediaSourceLib.MediaSourceFileClass();

        public string FileName { get { return _source.FileName; } }

        public long Duration { get { return _source.Duration; } }

        public int Open(string fileName)
        {
            _source = new FMMediaSourceLib.MediaSourceFileClass();
            return _source.Open(fileName);
        }

        public object GetTrackCodecFormat(int trackType, int trackNumber)
        {
            return _source.GetTrackCodecFormat(trackType, trackNumber);
        }

        public void Close()
        {
            _source = new FMMediaSourceLib.MediaSourceFileClass();
        }
    }
}

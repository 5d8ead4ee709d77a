// Stand-in for the engine's PrineLinSourceLib COM media source: keeps the file it is given; it decodes no tracks.
using System.IO;

namespace PrineLinSourceLib
{
    public class MediaSourceFile
    {
        public string FileName { get; private set; }

        public long Duration { get; set; }

        public int Open(string fileName)
        {
            if (!File.Exists(fileName))
                return 1;
            FileName = fileName;
            return 0;
        }

        public object GetTrackCodecFormat(int trackType, int trackNumber)
        {
            return null;
        }

        public void Close()
        {
            FileName = null;
        }
    }
}

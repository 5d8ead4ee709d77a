// Stand-in for TsRemux's BDStructure: one elementary stream of the program map.
namespace BDStructure
{
    public class StreamInfo
    {
        public StreamInfo(byte streamType, ushort elementaryPID)
        {
            StreamType = streamType;
            ElementaryPID = elementaryPID;
        }

        public byte StreamType { get; }
        public ushort ElementaryPID { get; }
    }
}

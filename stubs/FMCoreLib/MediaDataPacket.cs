// Stand-in for the engine's FMCoreLib COM data packet: keeps what it is given.
using System.Runtime.InteropServices;

namespace FMCoreLib
{
    [ComImport, Guid("B16D8C7D-D69F-4DE9-A6D8-805B2141D1B2"), CoClass(typeof(MediaDataPacketClass))]
    public interface MediaDataPacket
    {
        long Time { get; set; }
        long Duration { get; set; }
        int Flags { get; set; }
        int TrackID { get; set; }
        void PutPacketData(object data);
    }

    public class MediaDataPacketClass : MediaDataPacket
    {
        public long Time { get; set; }
        public long Duration { get; set; }
        public int Flags { get; set; }
        public int TrackID { get; set; }
        public byte[] Data { get; private set; }
        public void PutPacketData(object data) { Data = (byte[])data; }
    }
}

// Stand-in for the engine's FMCoreLib COM muxer: writes the packets it is given, one after another, to the file it creates.
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FMCoreLib
{
    [ComImport, Guid("FEFF2B54-DFED-40AB-A28C-C2FF864FFCAD"), CoClass(typeof(FMMuxerClass))]
    public interface FMMuxer
    {
        void SetFileFormat([MarshalAs(UnmanagedType.IUnknown)] object format);
        void SetTrackFormat(int trackType, int trackNumber, [MarshalAs(UnmanagedType.IUnknown)] object format);
        int Create(string fileName);
        void WritePacket(MediaDataPacket packet);
        void Close();
    }

    public class FMMuxerClass : FMMuxer
    {
        private FileStream _file;

        public object FileFormat { get; private set; }
        public Dictionary<(int, int), object> TrackFormats { get; } = new Dictionary<(int, int), object>();

        public void SetFileFormat(object format) { FileFormat = format; }
        public void SetTrackFormat(int trackType, int trackNumber, object format) { TrackFormats[(trackType, trackNumber)] = format; }

        public int Create(string fileName)
        {
            try
            {
                _file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                return (int)FMCoreGeneralError.FM_OK;
            }
            catch (IOException)
            {
                return (int)FMCoreGeneralError.FM_FAIL;
            }
        }

        public void WritePacket(MediaDataPacket packet)
        {
            var data = ((MediaDataPacketClass)packet).Data;
            _file.Write(data, 0, data.Length);
        }

        public void Close()
        {
            _file?.Dispose();
            _file = null;
        }
    }
}

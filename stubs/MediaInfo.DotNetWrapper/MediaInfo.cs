// Stand-in for the MediaInfo.DotNetWrapper package: hands on to the system's libmediainfo (Debian libmediainfo0v5).
using System;
using System.Runtime.InteropServices;

namespace MediaInfo.DotNetWrapper
{
    public class MediaInfo : IDisposable
    {
        private const string Library = "libmediainfo.so.0";

        [DllImport(Library)]
        private static extern IntPtr MediaInfoA_New();

        [DllImport(Library)]
        private static extern void MediaInfoA_Delete(IntPtr handle);

        [DllImport(Library)]
        private static extern UIntPtr MediaInfoA_Open(IntPtr handle, string fileName);

        [DllImport(Library)]
        private static extern void MediaInfoA_Close(IntPtr handle);

        [DllImport(Library)]
        private static extern IntPtr MediaInfoA_Option(IntPtr handle, string option, string value);

        [DllImport(Library)]
        private static extern IntPtr MediaInfoA_Inform(IntPtr handle, UIntPtr reserved);

        private IntPtr _handle;

        public MediaInfo()
        {
            _handle = MediaInfoA_New();
            MediaInfoA_Option(_handle, "CharSet", "UTF-8");
        }

        public int Open(string fileName)
        {
            return (int)MediaInfoA_Open(_handle, fileName);
        }

        public string Option(string option, string value)
        {
            return Marshal.PtrToStringAnsi(MediaInfoA_Option(_handle, option, value));
        }

        public string Inform()
        {
            return Marshal.PtrToStringAnsi(MediaInfoA_Inform(_handle, UIntPtr.Zero));
        }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
            {
                MediaInfoA_Close(_handle);
                MediaInfoA_Delete(_handle);
                _handle = IntPtr.Zero;
            }
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace Common
{
    /// <summary>
    /// The Windows "Open with" dialog for a file.
    /// </summary>
    public static class OpenAsDialog
    {
        [Flags]
        private enum OpenAsInfoFlags
        {
            AllowRegistration = 0x1,
            Exec = 0x4
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OpenAsInfo
        {
            public string File;
            public string Class;
            public OpenAsInfoFlags Flags;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHOpenWithDialog(IntPtr hwndParent, ref OpenAsInfo info);

        public static void ShowDialog(string path)
        {
            var info = new OpenAsInfo { File = path, Flags = OpenAsInfoFlags.AllowRegistration | OpenAsInfoFlags.Exec };
            SHOpenWithDialog(IntPtr.Zero, ref info);
        }
    }
}

/*
 * Links to the native function that creates the profile manager and holds the media subtype GUIDs
 * as properties. Each get builds a new Guid instance.
 */
using System;
using System.Runtime.InteropServices;

namespace RalreRia
{
    class WMFSDKFunctions
    {
        /// <summary>
        /// The HRESULT comes back as an unsigned value, so a failure shows up as a value of
        /// 0x80000000 or more, not as a negative number.
        /// </summary>
        [DllImport("WMVCore.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
        [return: MarshalAs(UnmanagedType.U4)]
        public static extern uint /* HRESULT */ WMCreateProfileManager([Out, MarshalAs(UnmanagedType.Interface)] out IWMProfileManager ppProfileManager);

        public static Guid WMMEDIASUBTYPE_MP3 { get { return new Guid("00000055-0000-0010-8000-00AA00389B71"); } }
        public static Guid WMMEDIASUBTYPE_PCM { get { return new Guid("00000001-0000-0010-8000-00AA00389B71"); } }
        public static Guid WMMEDIASUBTYPE_WMAudio_Lossless { get { return new Guid("00000163-0000-0010-8000-00AA00389B71"); } }
        public static Guid WMMEDIASUBTYPE_WMAudioV8 { get { return new Guid("00000161-0000-0010-8000-00AA00389B71"); } }
        public static Guid WMMEDIASUBTYPE_WMAudioV9 { get { return new Guid("00000162-0000-0010-8000-00AA00389B71"); } }
        public static Guid WMMEDIASUBTYPE_WMSP1 { get { return new Guid("0000000A-0000-0010-8000-00AA00389B71"); } }
    }
}

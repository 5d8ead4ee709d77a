/*
 * Declares the .NET interop views of a COM media-player control: a dispatch interface to drive
 * playback, a dispatch interface for the events the control raises, and one delegate type per
 * event. Each call is bound through IDispatch by its DispId, not by vtable position. Callers get
 * an object that implements _DPlayerMS, call Open before the playback methods, and receive
 * CurrentTime, StatusChange and mouse notifications through handlers whose signatures match the
 * delegates. The GUIDs and DispIds must match the control's type library exactly, or the calls
 * bind to nothing or to the wrong member.
 */
namespace PlayerMSLib
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security;

    /// <summary>
    /// Because the interface is marked InterfaceIsIDispatch, each member is invoked by its DispId.
    /// Reordering members here changes nothing, but renumbering a DispId binds the call to a
    /// different native member.
    /// </summary>
    [ComImport, Guid("936A6967-5C28-47B6-8240-7E268823B494"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DPlayerMS
    {
        /// <summary>
        /// Properties use DispIds 1 to 9. C# long is 64-bit, byte limits Volume, CountAudio and the
        /// state codes to 0..255, and short limits Balance to -32768..32767.
        /// </summary>
        [DispId(1)]
        long CTime { get; set; }
        [DispId(2)]
        long Duration { get; set; }
        [DispId(3)]
        byte Volume { get; set; }
        [DispId(4)]
        bool Mute { get; set; }
        [DispId(5)]
        short Balance { get; set; }
        [DispId(6)]
        byte CountAudio { get; set; }
        [DispId(7)]
        byte PlayState { get; set; }
        [DispId(8)]
        byte LoadState { get; set; }
        [DispId(9)]
        uint BackColorVideo { get; set; }
        /// <summary>
        /// Method DispIds run on from 20 to 35 without gaps, written partly in hex. For example,
        /// Open is 20, Play is 0x15 (21), Flush is 30 and FastForward is 0x23 (35). Each bool
        /// result reports whether the call succeeded and should be checked, since a false result
        /// does not throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(20)]
        bool Open([MarshalAs(UnmanagedType.IUnknown)] object pSourceVideo, long rtPos);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0x15)]
        bool Play();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0x16)]
        bool Pause();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0x17)]
        bool Stop();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0x18)]
        bool SeekTo(long rtPos);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0x19)]
        bool Step(int lStep);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0x1a)]
        bool SetAudio(byte bNum);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x1b)]
        string GetAudioName(byte bNum);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0x1c)]
        bool Close();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0x1d)]
        bool Repaint();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(30)]
        bool Flush();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0x1f)]
        bool SetSize(short width, short height);
        /// <summary>
        /// All three values are passed by ref, so the control writes them back into the caller's
        /// variables. The caller must declare them as assignable locals or fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0x20)]
        bool GetCurrentTimeFrame(ref long start, ref long Stop, ref long now);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0x21)]
        bool SceneSearchStart();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0x22)]
        bool SceneSearchStop();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0x23)]
        bool FastForward(byte bRate);
    }

    /// <summary>
    /// The event delegates are ComVisible(false), so they are not exported to COM. Each one copies
    /// the parameter list of the matching method in _DPlayerMSEvents, which lets a managed handler
    /// be attached for that event.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DPlayerMSEvents_ButtonDblLEventHandler(uint nFlags, int x, int y);

    [ComVisible(false)]
    public delegate void _DPlayerMSEvents_ButtonDblREventHandler(uint nFlags, int x, int y);

    [ComVisible(false)]
    public delegate void _DPlayerMSEvents_ButtonDownLEventHandler(uint nFlags, int x, int y);

    [ComVisible(false)]
    public delegate void _DPlayerMSEvents_ButtonDownREventHandler(uint nFlags, int x, int y);

    [ComVisible(false)]
    public delegate void _DPlayerMSEvents_ButtonUpLEventHandler(uint nFlags, int x, int y);

    [ComVisible(false)]
    public delegate void _DPlayerMSEvents_ButtonUpREventHandler(uint nFlags, int x, int y);

    /// <summary>
    /// Unlike the mouse events, both arguments are by ref. A handler therefore receives references
    /// to the values the control passed, not copies.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DPlayerMSEvents_CurrentTimeEventHandler(ref long rtNow, ref long rtDur);

    [ComVisible(false)]
    public delegate void _DPlayerMSEvents_MouseMoveEventHandler(uint nFlags, int x, int y);

    /// <summary>
    /// The meaning of lNum and lValue is defined by the native control. This code only passes the
    /// two integers through unchanged.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DPlayerMSEvents_StatusChangeEventHandler(int lNum, int lValue);

    /// <summary>
    /// This is the control's source (outgoing) interface, with its own GUID. Events are matched to
    /// managed methods by DispIds 1 to 9, not by the order of declaration.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable), Guid("CAEC7A85-1218-4B3C-A7B7-353E955C3D7E")]
    public interface _DPlayerMSEvents
    {
        /// <summary>
        /// PreserveSig with a void return means the control ignores any result from these
        /// callbacks. A handler cannot report failure back to the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        void CurrentTime(ref long rtNow, ref long rtDur);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(2)]
        void StatusChange(int lNum, int lValue);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(3)]
        void ButtonDownL(uint nFlags, int x, int y);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(4)]
        void ButtonUpL(uint nFlags, int x, int y);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(5)]
        void ButtonDownR(uint nFlags, int x, int y);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(6)]
        void ButtonUpR(uint nFlags, int x, int y);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(7)]
        void MouseMove(uint nFlags, int x, int y);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(8)]
        void ButtonDblL(uint nFlags, int x, int y);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(9)]
        void ButtonDblR(uint nFlags, int x, int y);
    }
}

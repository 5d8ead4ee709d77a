/*
 * Declares a single stream's settings inside a profile: its type, its number, its names, its
 * bitrate and its buffer window. A changed config takes effect in a profile through
 * IWMProfile.ReconfigStream or AddStream.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RalreRia
{
    [ComImport, Guid("96406BDC-2B2B-11d3-B36B-00C04F6108FF"),
InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMStreamConfig
    {
        [PreserveSig]
        Int32 /* HRESULT */ GetStreamType([Out] out Guid /* GUID * */ pguidStreamType);

        [PreserveSig]
        Int32 /* HRESULT */ GetStreamNumber([Out] out UInt16 /* WORD * */ pwStreamNum);

        [PreserveSig]
        Int32 /* HRESULT */ SetStreamNumber([In] UInt16 /* WORD */ wStreamNum);

        /// <summary>
        /// Unlike the UInt32 character counts on IWMProfile, these name lengths are WORDs, so a
        /// buffer of more than 65535 characters cannot be described.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */ GetStreamName([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder /* wchar_t * */ pwszStreamName, [In, Out] ref UInt16 /* WORD * */ pcchStreamName);

        [PreserveSig]
        Int32 /* HRESULT */  SetStreamName([In, MarshalAs(UnmanagedType.LPWStr)] string /* const wchar_t * */ pwszStreamName);

        [PreserveSig]
        Int32 /* HRESULT */  GetConnectionName([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder /* wchar_t * */ pwszInputName, [In, Out] ref UInt16 /* WORD * */ pcchInputName);

        [PreserveSig]
        Int32 /* HRESULT */  SetConnectionName([In, MarshalAs(UnmanagedType.LPWStr)] string /* const wchar_t * */ pwszInputName);

        [PreserveSig]
        Int32 /* HRESULT */  GetBitrate([Out] out UInt32 /* DWORD * */ pdwBitrate);

        /// <summary>
        /// The parameter takes its value directly, despite the pointer-style name.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */  SetBitrate([In] UInt32 /* DWORD */ pdwBitrate);

        [PreserveSig]
        Int32 /* HRESULT */  GetBufferWindow([Out] out UInt32 /* DWORD * */ pmsBufferWindow);

        [PreserveSig]
        Int32 /* HRESULT */  SetBufferWindow([In] UInt32 /* DWORD */ msBufferWindow);
    }
}

/*
 * Declares how a stream's media type is laid out in managed code and the COM interface that reads
 * and sets it; the struct's fields must keep this order, because they map onto the native layout
 * one by one.
 */
using System;
using System.Runtime.InteropServices;

namespace RalreRia
{
    public struct WM_MEDIA_TYPE
    {
        public Guid majortype;
        public Guid subtype;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bFixedSizeSamples;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bTemporalCompression;
        public UInt32 lSampleSize;
        public Guid formattype;
        public IntPtr pUnk;
        public UInt32 cbFormat;
        public IntPtr pbFormat;
    }

    [ComImport, Guid("96406BCE-2B2B-11d3-B36B-00C04F6108FF"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMMediaProps
    {
        [PreserveSig]
        Int32 /* HRESULT */ GetType([Out] out Guid /* REFGUID */ pguidType);

        /// <summary>
        /// pcbType passes the byte size of the raw buffer at pType in and the size needed or
        /// written out; the result is a raw buffer, not a WM_MEDIA_TYPE.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */ GetMediaType([In] IntPtr pType, [In, Out] ref UInt32 /* DWORD * */ pcbType);

        [PreserveSig]
        Int32 /* HRESULT */ SetMediaType([In] ref WM_MEDIA_TYPE /* const WM_MEDIA_TYPE * */ pType);
    }
}

using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RalreRia
{
    /// <summary>
    /// COM wrapper whose GUID and method order must match the native vtable; adding, removing or
    /// reordering members breaks every call after that point.
    /// </summary>
    [ComImport(), Guid("7e51f487-4d93-4f98-8ab4-27d0565adc51"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMCodecInfo3
    {
        /// <summary>
        /// With PreserveSig the HRESULT comes back as the return value and no exception is thrown,
        /// so every caller has to check it.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */ GetCodecInfoCount([In] ref Guid /* REFGUID */ guidType, [Out] out UInt32 /* DWORD * */ pcCodecs);

        [PreserveSig]
        Int32 /* HRESULT */ GetCodecFormatCount([In] ref Guid /* REFGUID */ guidType, [In] UInt32 /* DWORD */ dwCodecIndex, [Out] out UInt32 /* DWORD * */ pcFormat);
        
        [PreserveSig]
        Int32 /* HRESULT */ GetCodecFormat([In] ref Guid /* REFGUID */ guidType, [In] UInt32 /* DWORD */ dwCodecIndex, [In] UInt32 /* DWORD */ dwFormatIndex, [Out] out IWMStreamConfig /* IWMStreamConfig ** */ ppIStreamConfig);
        
        /// <summary>
        /// The name buffer is a StringBuilder marked Out; pcchName carries the buffer size in
        /// characters in and the needed size out.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */ GetCodecName([In] ref Guid /* REFGUID */ guidType, [In] UInt32 /* DWORD */ dwCodecIndex, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder /* wchar_t * */ wszName, [In, Out] ref UInt32 /* DWORD * */ pcchName);
        
        /// <summary>
        /// Returns both a stream configuration and a text description for one format of one codec.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */ GetCodecFormatDesc([In] ref Guid /* REFGUID */ guidType, [In] UInt32 /* DWORD */ dwCodecIndex, [In] UInt32 /* DWORD */ dwFormatIndex, [Out] out IWMStreamConfig /* IWMStreamConfig ** */ ppIStreamConfig, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder /* wchar_t * */ wszDesc, [In, Out] ref UInt32 /* DWORD * */ pcchName);

        /// <summary>
        /// pdwSize passes the byte array length in and the length written out.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */ GetCodecFormatProp([In] ref Guid /* REFGUID */ guidType, [In] UInt32 /* DWORD */ dwCodecIndex, [In] UInt32 /* DWORD */ dwFormatIndex, [In, MarshalAs(UnmanagedType.LPWStr)] string /* const wchar_t * */ pszName, [Out] out WMT_ATTR_DATATYPE /* WMT_ATTR_DATATYPE * */ pType, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] /* BYTE * */ pValue, [In, Out] ref UInt32 /* DWORD * */ pdwSize);

        /// <summary>
        /// As with the other getters, pdwSize passes the byte array length in and the length
        /// written out.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */ GetCodecProp([In] ref Guid /* REFGUID */ guidType, [In] UInt32 /* DWORD */ dwCodecIndex, [In, MarshalAs(UnmanagedType.LPWStr)] string /* const wchar_t * */ pszName, [Out] out WMT_ATTR_DATATYPE /* WMT_ATTR_DATATYPE * */ pType, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] /* BYTE * */ pValue, [In, Out] ref UInt32 /* DWORD * */ pdwSize);
        
        /// <summary>
        /// This member uses MethodImpl PreserveSig, which has the same effect as the attribute form
        /// on the others.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        Int32 /* HRESULT */ SetCodecEnumerationSetting([In] ref Guid /* REFGUID */ guidType, [In] UInt32 /* DWORD */ dwCodecIndex, [In, MarshalAs(UnmanagedType.LPWStr)] string /* const wchar_t * */ pszName, [In] WMT_ATTR_DATATYPE /* WMT_ATTR_DATATYPE */ Type, [In, MarshalAs(UnmanagedType.LPArray)] byte[] /* BYTE * */ pValue, [In] UInt32 /* DWORD */ dwSize);
        
        /// <summary>
        /// Reads back a setting stored by SetCodecEnumerationSetting; dwSize is in and out as a
        /// byte count.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */ GetCodecEnumerationSetting([In] ref Guid /* REFGUID */ guidType, [In] UInt32 /* DWORD */ dwCodecIndex, [In, MarshalAs(UnmanagedType.LPWStr)] string /* const wchar_t * */ pszName, [Out] out WMT_ATTR_DATATYPE /* WMT_ATTR_DATATYPE * */ Type, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] /* BYTE * */ pValue, [In, Out] ref UInt32 /* DWORD * */ dwSize);
    }
}

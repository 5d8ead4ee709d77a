/*
 * Declares a profile as a COM interface that names and describes it, lists, adds, removes and
 * reconfigures its stream configurations, and manages its mutual exclusions. Profiles come from
 * IWMProfileManager, and streams are read and changed through IWMStreamConfig. Every method
 * returns its HRESULT as an Int32 because of PreserveSig, so a caller must check for a negative
 * result itself.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RalreRia
{
    /// <summary>
    /// The major version sits in the upper 16 bits; for example, WMT_VER_9_0 is 0x00090000, which
    /// is 9 shifted left by 16 bits.
    /// </summary>
    public enum WMT_VERSION
    {
        WMT_VER_4_0 = 0x00040000,
        WMT_VER_7_0 = 0x00070000,
        WMT_VER_8_0 = 0x00080000,
        WMT_VER_9_0 = 0x00090000,
    }

    [ComImport, Guid("96406BDB-2B2B-11d3-B36B-00C04F6108FF"),
InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMProfile
    {
        /// <summary>
        /// COM calls methods by their slot in the vtable, so the methods must stay in this order;
        /// reordering or inserting one would make calls land on the wrong native method.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */ GetVersion([Out] out WMT_VERSION /* WMT_VERSION * */ pdwVersion);

        /// <summary>
        /// pcchName is a count of characters and works in both directions: the StringBuilder's
        /// capacity goes in and the length needed comes out.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */ GetName([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder /* wchar_t * */ pwszName, [In, Out] ref UInt32 /* DWORD * */ pcchName);

        [PreserveSig]
        Int32 /* HRESULT */ SetName([In, MarshalAs(UnmanagedType.LPWStr)] string /* const wchar_t * */ pwszName);

        [PreserveSig]
        Int32 /* HRESULT */ GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder /* wchar_t * */ pwszDescription, [In, Out] ref UInt32 /* DWORD * */ pcchDescription);

        [PreserveSig]
        Int32 /* HRESULT */ SetDescription([In, MarshalAs(UnmanagedType.LPWStr)] string /* const wchar_t * */ pwszDescription);

        [PreserveSig]
        Int32 /* HRESULT */ GetStreamCount([Out] out UInt32 /* DWORD * */ pcStreams);

        /// <summary>
        /// This looks a stream up by its zero-based index, below the count from GetStreamCount,
        /// whereas GetStreamByNumber looks it up by the stream number that the stream's config
        /// holds.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */ GetStream([In] UInt32 /* DWORD */ dwStreamIndex, [Out, MarshalAs(UnmanagedType.Interface)] out IWMStreamConfig /* IWMStreamConfig ** */ ppConfig);

        [PreserveSig]
        Int32 /* HRESULT */ GetStreamByNumber([In] UInt16 /* WORD */ wStreamNum, [Out, MarshalAs(UnmanagedType.Interface)] out IWMStreamConfig /* IWMStreamConfig ** */ ppConfig);

        [PreserveSig]
        Int32 /* HRESULT */ RemoveStream([In, MarshalAs(UnmanagedType.Interface)] IWMStreamConfig /* IWMStreamConfig * */ pConfig);

        [PreserveSig]
        Int32 /* HRESULT */  RemoveStreamByNumber([In] UInt16 /* WORD */ wStreamNum);

        [PreserveSig]
        Int32 /* HRESULT */  AddStream([In, MarshalAs(UnmanagedType.Interface)] IWMStreamConfig /* IWMStreamConfig * */ pConfig);

        [PreserveSig]
        Int32 /* HRESULT */  ReconfigStream([In, MarshalAs(UnmanagedType.Interface)] IWMStreamConfig /* IWMStreamConfig * */ pConfig);

        /// <summary>
        /// The new config returned here is not yet part of the profile; it is passed to AddStream
        /// to add it.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */  CreateNewStream([In] ref Guid /* REFGUID */ guidStreamType, [Out, MarshalAs(UnmanagedType.Interface)] out IWMStreamConfig /* IWMStreamConfig ** */ ppConfig);

        [PreserveSig]
        Int32 /* HRESULT */ GetMutualExclusionCount([Out] out UInt32 /* DWORD * */ pcME);

        [PreserveSig]
        Int32 /* HRESULT */ GetMutualExclusion([In] UInt32 /* DWORD */ dwMEIndex, [Out, MarshalAs(UnmanagedType.Interface)] out IWMMutualExclusion /* IWMMutualExclusion ** */ ppME);

        [PreserveSig]
        Int32 /* HRESULT */ RemoveMutualExclusion([In, MarshalAs(UnmanagedType.Interface)] IWMMutualExclusion /* IWMMutualExclusion * */ pME);

        [PreserveSig]
        Int32 /* HRESULT */  AddMutualExclusion([In, MarshalAs(UnmanagedType.Interface)] IWMMutualExclusion /* IWMMutualExclusion * */ pME);

        [PreserveSig]
        Int32 /* HRESULT */  CreateNewMutualExclusion([Out, MarshalAs(UnmanagedType.Interface)] out IWMMutualExclusion /* IWMMutualExclusion ** */ ppME);
    }
}

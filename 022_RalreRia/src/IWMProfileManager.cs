/*
 * Declares the factory interface that WMFSDKFunctions.WMCreateProfileManager returns. It creates
 * empty profiles and loads them by ID, by text or by system index, and it saves profiles to text.
 * Each call returns an HRESULT as an Int32 rather than throwing an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RalreRia
{
    [ComImport, Guid("d16679f2-6ca0-472d-8d31-2f5d55aee155"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMProfileManager
    {
        [PreserveSig]
        Int32 /* HRESULT */ CreateEmptyProfile([In] WMT_VERSION /* WMT_VERSION */ dwVersion, [Out, MarshalAs(UnmanagedType.Interface)] out IWMProfile /* IWMProfile ** */ ppProfile);

        [PreserveSig]
        Int32 /* HRESULT */ LoadProfileByID([In] ref Guid /* REFGUID */ guidProfile, [Out, MarshalAs(UnmanagedType.Interface)] out IWMProfile /* IWMProfile ** */ ppProfile);

        [PreserveSig]
        Int32 /* HRESULT */ LoadProfileByData([In, MarshalAs(UnmanagedType.LPWStr)] string /* const wchar_t * */ pwszProfile, [Out, MarshalAs(UnmanagedType.Interface)] out IWMProfile /* IWMProfile ** */ ppProfile);

        /// <summary>
        /// pdwLength passes the StringBuilder's capacity in and the length needed out; the saved
        /// text can be passed back to LoadProfileByData.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */ SaveProfile([In, MarshalAs(UnmanagedType.Interface)] IWMProfile /* IWMProfile * */ pIWMProfile, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder /* wchar_t * */ pwszProfile, [In, Out] ref UInt32 /* DWORD * */ pdwLength);

        [PreserveSig]
        Int32 /* HRESULT */ GetSystemProfileCount([Out] out UInt32 /* DWORD * */ pcProfiles);

        /// <summary>
        /// dwProfileIndex runs from zero up to one less than the count from GetSystemProfileCount.
        /// </summary>
        [PreserveSig]
        Int32 /* HRESULT */ LoadSystemProfile([In] UInt32 /* DWORD */ dwProfileIndex, [Out, MarshalAs(UnmanagedType.Interface)] out IWMProfile /* IWMProfile ** */ ppProfile);
    }
}

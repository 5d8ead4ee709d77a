using System;
using System.Runtime.InteropServices;

namespace RalreRia
{
    /// <summary>
    /// Redeclares the stream list methods, which come first in the vtable ahead of GetType and
    /// SetType.
    /// </summary>
    [ComImport, Guid("96406BDE-2B2B-11d3-B36B-00C04F6108FF"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMMutualExclusion : IWMStreamList
    {
        [PreserveSig]
        new void GetStreams([Out, MarshalAs(UnmanagedType.LPArray)] UInt16[] /* WORD * */ pwStreamNumArray, [In, Out] ref UInt16 /* WORD * */ pcStreams);

        [PreserveSig]
        new void AddStream([In] UInt16 /* WORD */ wStreamNum);

        [PreserveSig]
        new void RemoveStream([In] UInt16 /* WORD */ wStreamNum);

        /// <summary>
        /// Declared void, so any HRESULT the native method returns is dropped.
        /// </summary>
        [PreserveSig]
        void GetType([Out] out Guid /* REFGUID */ pguidType);

        [PreserveSig]
        void SetType([In] ref Guid /* REFGUID */ guidType);
    }
}

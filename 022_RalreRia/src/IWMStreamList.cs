/*
 * Declares a list of stream numbers; IWMMutualExclusion inherits it and redeclares these three
 * methods in the same order.
 */
using System;
using System.Runtime.InteropServices;

namespace RalreRia
{
    [ComImport, Guid("96406BDD-2B2B-11d3-B36B-00C04F6108FF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMStreamList
    {
        [PreserveSig]
        void GetStreams([Out, MarshalAs(UnmanagedType.LPArray)] UInt16[] /* WORD * */ pwStreamNumArray, [In, Out] ref UInt16 /* WORD * */ pcStreams);

        [PreserveSig]
        void AddStream([In] UInt16 /* WORD */ wStreamNum);

        [PreserveSig]
        void RemoveStream([In] UInt16 /* WORD */ wStreamNum);
    }
}

/*
 * Declares the COM interop interfaces through which iTunesProcessor reaches the player's tracks,
 * playlists and pending add operations. Each is marked ComImport with the Guid of the COM
 * interface it maps, and its members carry DispIds. Strings cross as BSTRs and object results as
 * COM interfaces. IITFileOrCDTrack and IITUserPlaylist extend IITTrack and IITPlaylist, which the
 * processor's casts from a found track or playlist rely on.
 */
using iTunesLib;
using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Versioning;

#pragma warning disable 1591

namespace iTunesLib {
    [ComImport]
    [Guid("4CB0915D-1E54-4727-BAF3-CE6CC9A225A1")]
    public interface IITTrack : IITObject {
        [DispId(1610743809)]
        string Name { [DispId(1610743809)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1610743809)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// getTrackNames compares this playlist's name with the requested one to filter tracks.
        /// </summary>
        [DispId(1610809348)]
        IITPlaylist Playlist { [DispId(1610809348)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport]
    [Guid("206479C9-FE32-4F9B-A18A-475AC939B479")]
    public interface IITOperationStatus {
        /// <summary>
        /// Both addTrack overloads poll this flag until it turns false.
        /// </summary>
        bool InProgress { [DispId(1610743808)] get; }
    }

    [ComImport]
    [Guid("3D5E072F-2A77-4B17-9E73-E03B77CCCCA9")]
    public interface IITPlaylist : IITObject {
        [DispId(1610743809)]
        string Name { [DispId(1610743809)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1610743809)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(1610809358)]
        IITTrackCollection Tracks { [DispId(1610809358)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport]
    [Guid("00D7FE99-7868-4CC7-AD9E-ACFD70D09566")]
    public interface IITFileOrCDTrack : IITTrack, IITObject {
        /// <summary>
        /// Redeclares Name with the same DispId it has in IITTrack.
        /// </summary>
        [DispId(1610743809)]
        string Name { [DispId(1610743809)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1610743809)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(1610809344)]
        void Delete();
        int Duration { [DispId(1610809367)] get; }

        int Size { [DispId(1610809388)] get; }

        [DispId(1610874880)]
        string Location { [DispId(1610874880)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1610874880)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }

    [ComImport]
    [Guid("0A504DED-A0B5-465A-8A94-50E20D7DF692")]
    public interface IITUserPlaylist : IITPlaylist, IITObject {
        [DispId(1610809344)]
        void Delete();
        /// <summary>
        /// addTrack waits on the returned status object before reporting success.
        /// </summary>
        [DispId(1610874880)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IITOperationStatus AddFile([In] [MarshalAs(UnmanagedType.BStr)] string filePath);
    }
}

// Stand-in for the iTunes COM application: the types iTunesProcessor calls beside 025's own interface slice.
using System.Collections;
using System.Runtime.InteropServices;

namespace iTunesLib
{
    [ComImport, Guid("9DD6680B-3EDC-40DB-A771-E6FE4832E34A")]
    public interface IITObject { }

    [ComImport, Guid("755D76F1-6B85-4CE4-8F5F-F88D9743DCD8")]
    public interface IITTrackCollection : IEnumerable
    {
        int Count { get; }
        IITTrack this[int index] { get; }
    }

    [ComImport, Guid("FF194254-909D-4437-9C50-3AAC2AE6305C")]
    public interface IITPlaylistCollection : IEnumerable
    {
        int Count { get; }
        IITPlaylist this[int index] { get; }
    }

    [ComImport, Guid("53AE1704-491C-4289-94A0-958815675A3D")]
    public interface IITLibraryPlaylist : IITPlaylist
    {
        IITOperationStatus AddFile(string filePath);
    }

    [ComImport, Guid("AEC1C4D3-AEF1-4255-B892-3E3D13ADFDF9")]
    public interface IITSource : IITObject
    {
        IITPlaylistCollection Playlists { get; }
    }

    [ComImport, Guid("9DD6680B-3EDC-40DB-A771-E6FE4832E34B")]
    public interface IiTunes
    {
        IITLibraryPlaylist LibraryPlaylist { get; }
        IITSource LibrarySource { get; }
        IITPlaylist CreatePlaylist(string playlistName);
    }

    [ComImport, Guid("9DD6680B-3EDC-40DB-A771-E6FE4832E34C"), CoClass(typeof(iTunesAppClass))]
    public interface iTunesApp : IiTunes { }
}

// Stand-in for the iTunes COM application: keeps the library and the playlists it is given in memory, one library for the process as iTunes keeps one.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace iTunesLib
{
    public class iTunesAppClass : iTunesApp, IITSource
    {
        static Library _library;
        static readonly List<IITPlaylist> _playlists = new List<IITPlaylist>();
        static readonly List<IITTrack> _tracks = new List<IITTrack>();

        public iTunesAppClass()
        {
            if (_library != null)
                return;
            _library = new Library(this);
            _playlists.Add(_library);
        }

        public IITLibraryPlaylist LibraryPlaylist { get { return _library; } }
        public IITSource LibrarySource { get { return this; } }
        public IITPlaylistCollection Playlists { get { return new Collection<IITPlaylist>(_playlists); } }

        public IITPlaylist CreatePlaylist(string playlistName)
        {
            var playlist = new UserPlaylist(this, playlistName);
            _playlists.Add(playlist);
            return playlist;
        }

        /// <summary>
        /// Every library track, each reporting the library as its playlist, as the player's library tracks do.
        /// </summary>
        internal IITTrackCollection Tracks { get { return new Collection<IITTrack>(_tracks.ConvertAll(track => ((Track)track).In(_library))); } }
        internal IITTrackCollection TracksOf(IITPlaylist playlist) { return new Collection<IITTrack>(_tracks.FindAll(track => track.Playlist == playlist)); }

        /// <summary>
        /// Imports a file into the library; the track remembers the playlist it was added through.
        /// </summary>
        internal IITOperationStatus AddFile(string filePath, IITPlaylist playlist)
        {
            var file = new FileInfo(filePath);
            if (!file.Exists)
                throw new FileNotFoundException("No such file", filePath);
            _tracks.Add(new Track(this, playlist, file));
            return new OperationStatus();
        }

        internal void Remove(IITTrack track) { _tracks.Remove(track); }
        internal void Remove(IITPlaylist playlist) { _playlists.Remove(playlist); }

        class Library : IITLibraryPlaylist
        {
            readonly iTunesAppClass _app;

            public Library(iTunesAppClass app) { _app = app; }

            public string Name { get; set; } = "Library";
            public IITTrackCollection Tracks { get { return _app.Tracks; } }
            public IITOperationStatus AddFile(string filePath) { return _app.AddFile(filePath, this); }
        }

        class UserPlaylist : IITUserPlaylist
        {
            readonly iTunesAppClass _app;

            public UserPlaylist(iTunesAppClass app, string name)
            {
                _app = app;
                Name = name;
            }

            public string Name { get; set; }
            public IITTrackCollection Tracks { get { return _app.TracksOf(this); } }
            public void Delete() { _app.Remove(this); }
            public IITOperationStatus AddFile(string filePath) { return _app.AddFile(filePath, this); }
        }

        class Track : IITFileOrCDTrack
        {
            readonly iTunesAppClass _app;
            readonly Track _entry;

            public Track(iTunesAppClass app, IITPlaylist playlist, FileInfo file)
            {
                _app = app;
                _entry = this;
                Playlist = playlist;
                Name = Path.GetFileNameWithoutExtension(file.Name);
                Location = file.FullName;
                Size = (int)file.Length;
            }

            Track(Track entry, IITPlaylist playlist)
            {
                _app = entry._app;
                _entry = entry;
                Playlist = playlist;
                Name = entry.Name;
                Location = entry.Location;
                Size = entry.Size;
            }

            /// <summary>
            /// The same library entry as reached through another playlist, which it reports as its own.
            /// </summary>
            internal IITTrack In(IITPlaylist playlist) { return new Track(this, playlist); }

            public string Name { get; set; }
            public IITPlaylist Playlist { get; }
            public int Duration { get { return 0; } }
            public int Size { get; }
            public string Location { get; set; }
            public void Delete() { _app.Remove(_entry); }
        }

        class OperationStatus : IITOperationStatus
        {
            public bool InProgress { get { return false; } }
        }

        /// <summary>
        /// A snapshot with the player's 1-based indexer.
        /// </summary>
        class Collection<T> : IITTrackCollection, IITPlaylistCollection
        {
            readonly List<T> _items;

            public Collection(List<T> items) { _items = new List<T>(items); }

            public int Count { get { return _items.Count; } }
            IITTrack IITTrackCollection.this[int index] { get { return (IITTrack)_items[index - 1]; } }
            IITPlaylist IITPlaylistCollection.this[int index] { get { return (IITPlaylist)_items[index - 1]; } }
            public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        }
    }
}

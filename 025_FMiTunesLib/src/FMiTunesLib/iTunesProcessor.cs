/*
 * Wraps the player's COM automation object behind methods that return State.ErrorCode values
 * instead of throwing, and hands results back through ref parameters. initialize must run first to
 * create the object held in the iTunes field, and freeITunesLib clears it. Any method that touches
 * the field while it is null throws inside its try block and returns its own failure code. Tracks
 * and playlists are found by walking the library's collections for the first exact, case-sensitive
 * name match. Only detectITunes reads the registry and does not need the field.
 */
using Microsoft.Win32;

namespace FMiTunesLib
{
    public class iTunesProcessor
    {
        /// <summary>
        /// Set by initialize and cleared by freeITunesLib; every method except detectITunes reads
        /// it.
        /// </summary>
        private iTunesLib.iTunesApp iTunes;

        #region Public Methods

        public iTunesProcessor()
        {
        }

        // Открывает iTunes и забирает управление им на себя. 
        public State.ErrorCode initialize()
        {
            try
            {
                // Creates the player's automation object through its coclass, which starts the
                // player if it is not already running.
                iTunes = new iTunesLib.iTunesApp();

                return State.ErrorCode.ALL_RIGHT;
            }
            catch
            {
                // Any exception while creating the object maps to this code, and the iTunes field
                // keeps its earlier value because the assignment never happens.
                return State.ErrorCode.CAN_NOT_INITIALIZE_ITUNES;
            }

        }

        /// <summary>
        /// Reports through isDetected whether a key named iTunes exists directly under
        /// HKEY_CLASSES_ROOT; ALL_RIGHT means the lookup ran, not that the key was found.
        /// </summary>
        public State.ErrorCode detectITunes(ref bool isDetected)
        {
            try
            {
                RegistryKey appKey = Registry.ClassesRoot;
                // OpenSubKey returns null when the key is missing, and the check below turns that
                // into false rather than an error.
                appKey = appKey.OpenSubKey("iTunes");

                if (appKey != null)
                {
                    isDetected = true;
                }
                else
                {
                    isDetected = false;
                }

                return State.ErrorCode.ALL_RIGHT;
            }
            catch
            {
                return State.ErrorCode.CAN_NOT_DETECT_ITUNES;
            }
        }

        public State.ErrorCode addTrack(string filePath)
        {
            // A null path is rejected before any COM call.
            if (filePath == null) { return State.ErrorCode.SOME_VAL_NOT_DEF; }

            try
            {
                iTunesLib.IITOperationStatus addedTrackStatus = iTunes.LibraryPlaylist.AddFile(filePath);
                // Polls the returned status every 500 ms and blocks the calling thread until
                // InProgress turns false; an exception while polling is reported as
                // CAN_NOT_ADD_TRACK.
                while (addedTrackStatus.InProgress) { System.Threading.Thread.Sleep(500); }
                    //ждём, пока трек добавится
                return State.ErrorCode.ALL_RIGHT;
            }
            catch
            {
                return State.ErrorCode.CAN_NOT_ADD_TRACK;
            }

        }

        public State.ErrorCode addTrack(string filePath, string playlistName)
        {
            if (filePath == null || playlistName == null) { return State.ErrorCode.SOME_VAL_NOT_DEF; }

            try
            {
                iTunesLib.IITUserPlaylist neededPlaylist = null;

                //поиск нужного плейлиста
                foreach (iTunesLib.IITPlaylist playlist in iTunes.LibrarySource.Playlists)
                {
                    if (playlist.Name.Equals(playlistName))
                    {
                        // The first match wins when names repeat; if the match is not a user
                        // playlist, this cast throws and the method returns CAN_NOT_ADD_TRACK.
                        neededPlaylist = (iTunesLib.IITUserPlaylist)playlist;
                        break;
                    }
                }

                // An unknown playlist name returns here, before AddFile is ever called.
                if (neededPlaylist == null) { return State.ErrorCode.CAN_NOT_FIND_PLAYLIST; }

                iTunesLib.IITOperationStatus addedTrackStatus = neededPlaylist.AddFile(filePath);
                while (addedTrackStatus.InProgress) { System.Threading.Thread.Sleep(500); }
                //ждём, пока трек добавится
                return State.ErrorCode.ALL_RIGHT;
            }
            catch
            {
                return State.ErrorCode.CAN_NOT_ADD_TRACK;
            }

        }

        public State.ErrorCode deleteTrack(string trackName)
        {
            if (trackName == null) { return State.ErrorCode.SOME_VAL_NOT_DEF; }

            try
            {
                iTunesLib.IITFileOrCDTrack neededTrack = null;

                iTunesLib.IITTrackCollection tracks = iTunes.LibraryPlaylist.Tracks;

                //поиск нужного трека
                foreach (iTunesLib.IITTrack track in tracks)
                {
                    if (track.Name.Equals(trackName))
                    {
                        // Candidates come from LibraryPlaylist, so every library track is
                        // searched; a match that is not a file or CD track makes this cast throw,
                        // giving CAN_NOT_DELETE_TRACK.
                        neededTrack = (iTunesLib.IITFileOrCDTrack)track;
                        break;
                    }
                }

                // Delete is reached only after a match, so a missing name reports
                // CAN_NOT_FIND_TRACK rather than a delete failure.
                if (neededTrack == null) { return State.ErrorCode.CAN_NOT_FIND_TRACK; }

                neededTrack.Delete();

                return State.ErrorCode.ALL_RIGHT;
            }
            catch
            {
                return State.ErrorCode.CAN_NOT_DELETE_TRACK;
            }
        }

        public State.ErrorCode createPlaylist(string playlistName)
        {
            if (playlistName == null) { return State.ErrorCode.SOME_VAL_NOT_DEF; }

            try
            {
                // The name is passed straight through; nothing here checks for an existing
                // playlist with the same name.
                iTunes.CreatePlaylist(playlistName);
                return State.ErrorCode.ALL_RIGHT;
            }
            catch
            {
                return State.ErrorCode.CAN_NOT_CREATE_PLAYLIST;
            }
        }

        public State.ErrorCode deletePlaylist(string playlistName)
        {
            if (playlistName == null) { return State.ErrorCode.SOME_VAL_NOT_DEF; }

            try
            {
                iTunesLib.IITUserPlaylist neededPlaylist = null;

                //поиск нужного плейлиста
                foreach (iTunesLib.IITPlaylist playlist in iTunes.LibrarySource.Playlists)
                {
                    if (playlist.Name.Equals(playlistName))
                    {
                        // The search matches the one in addTrack: the first exact name wins, and a
                        // playlist that is not a user playlist throws here and becomes
                        // CAN_NOT_DELETE_PLAYLIST.
                        neededPlaylist = (iTunesLib.IITUserPlaylist)playlist;
                        break;
                    }
                }

                if (neededPlaylist == null) { return State.ErrorCode.CAN_NOT_FIND_PLAYLIST; }

                neededPlaylist.Delete();
                return State.ErrorCode.ALL_RIGHT;
            }
            catch
            {
                return State.ErrorCode.CAN_NOT_DELETE_PLAYLIST;
            }
        }

        public State.ErrorCode getTrackNames(ref string[] trackNames)
        {
            try
            {
                //непосредственно библиотека, это же плей-лист. Отсюда можно выдернуть _TrackCollection, и уже из него выдернуть ссылки на треки
                iTunesLib.IITLibraryPlaylist Library;
                Library = iTunes.LibraryPlaylist;
                //сам плей-лист с треками, ссылки на которые остается только достать
                iTunesLib.IITTrackCollection TrackCollection;
                TrackCollection = Library.Tracks;
                //ну и собственно сам трек
                iTunesLib.IITTrack iTrack;
                int count = TrackCollection.Count;

                // An empty library gives count 0, so the array is empty and the loop below never
                // runs.
                trackNames = new string[count];

                //обратный отсчет, потому что индексы коллекции начинаются с 1
                for (; count != 0; count--)
                {
                    iTrack = TrackCollection[count];

                    // With count 3, track 3 goes to index 0, track 2 to index 1 and track 1 to
                    // index 2, so names come out in reverse collection order.
                    trackNames[trackNames.Length - count] = iTrack.Name;
                }

                return State.ErrorCode.ALL_RIGHT;
            }
            catch
            {
                return State.ErrorCode.CAN_NOT_GET_TRACK_NAMES;
            }
        }

        /// <summary>
        /// Returns the names of tracks in the named playlist whose own Playlist property carries
        /// that same name. An unknown playlist leaves Tracks null, which yields an empty array with
        /// ALL_RIGHT.
        /// </summary>
        public State.ErrorCode getTrackNames(string playlistName, ref string[] trackNames)
        {
            if (playlistName == null) { return State.ErrorCode.SOME_VAL_NOT_DEF; }

            try
            {
                iTunesLib.IITTrackCollection Tracks;
                Tracks = null;

                foreach (iTunesLib.IITPlaylist playlist in iTunes.LibrarySource.Playlists)
                {
                    if (playlist.Name.Equals(playlistName))
                    {
                        Tracks = playlist.Tracks;
                        break;
                    }
                }

                System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();

                // The Tracks != null test in the condition stops the loop when no playlist
                // matched; indexes run from 1 to Count.
                for (int i = 1; Tracks != null && i <= Tracks.Count; i++)
                {
                    // Each track is taken from the named playlist and compared by its own
                    // Playlist property, with an exact, case-sensitive name match.
                    if (Tracks[i].Playlist.Name.Equals(playlistName))
                    {
                        names.Add(Tracks[i].Name);
                    }
                }

                trackNames = new string[names.Count];

                for (int i = 0; i < names.Count; ++i)
                {
                    trackNames[i] = names[i];
                }

                return State.ErrorCode.ALL_RIGHT;
            }
            catch
            {
                return State.ErrorCode.CAN_NOT_GET_TRACK_NAMES;
            }
        }

        public State.ErrorCode getPlaylistNames(ref string[] playlistNames)
        {
            try
            {
                int i = 0;

                // The array length comes from Count, read before the loop, and i places each name
                // at the position the enumeration yields it.
                playlistNames = new string[iTunes.LibrarySource.Playlists.Count];

                foreach (iTunesLib.IITPlaylist playlist in iTunes.LibrarySource.Playlists)
                {
                    playlistNames[i] = playlist.Name;
                    i++;
                }

                return State.ErrorCode.ALL_RIGHT;
            }
            catch
            {
                return State.ErrorCode.CAN_NOT_GET_PLAYLIST_NAMES;
            }
        }

        /// <summary>
        /// Copies the name, duration, location and size of the first library track whose name
        /// matches exactly into a new TrackProperties.
        /// </summary>
        public State.ErrorCode getTrackProperties(string trackName, ref TrackProperties trackProperties)
        {
            if (trackName == null) { return State.ErrorCode.SOME_VAL_NOT_DEF; }

            try
            {
                iTunesLib.IITFileOrCDTrack neededTrack = null;

                iTunesLib.IITTrackCollection tracks = iTunes.LibraryPlaylist.Tracks;

                //поиск нужного трека
                foreach (iTunesLib.IITTrack track in tracks)
                {
                    if (track.Name.Equals(trackName))
                    {
                        neededTrack = (iTunesLib.IITFileOrCDTrack)track;
                        break;
                    }
                }

                // When no track matched, neededTrack is still null here, so the reads below throw
                // and the method returns CAN_NOT_GET_TRACK_PROPERTIES after trackProperties has
                // already been replaced by an empty object.
                trackProperties = new TrackProperties();

                trackProperties.Name = neededTrack.Name;
                trackProperties.Duration = neededTrack.Duration;
                trackProperties.Location = neededTrack.Location;
                trackProperties.Size = neededTrack.Size;

                return State.ErrorCode.ALL_RIGHT;
            }
            catch
            {
                return State.ErrorCode.CAN_NOT_GET_TRACK_PROPERTIES;
            }
        }

        // Обнуляет ссылку на iTunes.
        public void freeITunesLib()
        {
            try
            {
                // After this, every call except detectITunes reaches a null field and returns its
                // failure code until initialize runs again.
                iTunes = null;
            }
            catch
            {
            }

        }

        #endregion
    }
}

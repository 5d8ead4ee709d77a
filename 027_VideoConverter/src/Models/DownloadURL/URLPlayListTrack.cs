/*
 * Represents a URL playlist as one track that wraps the video tracks parsed from it. CreateTrack
 * builds it from the playlist's site parser and child tracks, deriving duration, title and an
 * adult flag. PutVideosInPlace later expands each playlist into its videos inside a job's track
 * list. FillProperties waits briefly for the children's parsers, then passes the settings to each
 * child, only once per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ConverterCommon.DataConverters;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using AlvaLin;

namespace VideoConverter.Models.DownloadURL
{
    public partial class URLPlayListTrack : URLTrack, IParseble
    {
        public URLPlayListTrack(bool useCuda) : base(useCuda)
        {
            _useCuda = useCuda;
        }

        public static URLPlayListTrack CreateTrack(string playlist, MediaSiteParser playlistParser, bool useCuda, List<URLTrack> videoTracks)
        {
            var track = new URLPlayListTrack(useCuda){Parser = playlistParser};
            // The `as` cast leaves LinkInfo null when the parser's media info is not a
            // SingleVideoInfo.
            track.LinkInfo = playlistParser.MediaInfo as SingleVideoInfo;
            track.URLPath = playlist;
            track.VideoTracks = videoTracks;

            // Child durations are summed in seconds; for example, children of 90 s and 30 s give 2
            // minutes.
            track._duration = TimeSpan.FromSeconds(videoTracks.Sum(t => t.Duration.TotalSeconds));

            if (track._duration == TimeSpan.Zero)
            {
                track._duration = MicroSecsToTimeSpanConverter.Convert(1);
            }

            track._title = track.Parser.MediaInfo.m_title;
            // A null title fails this length test and is caught by the blank check below.
            if (track._title?.Length > 200)
            {
                track._title = track._title.Substring(0, 200);
            }

            if (string.IsNullOrWhiteSpace(track._title))
            {
                track._title = Common.QuavaLia.Untitled;
            }

            track.DetectResult = DetectResultType.ReadyToDownload;

            switch (playlistParser.SiteID)
            {
                case SiteID.PHOTOBUCKET_COM:
                case SiteID.VKONTAKTE:
                case SiteID.ODNOKLASSNIKI_RU:
                case SiteID.RUTUBE:
                case SiteID.VkcomvideoRu:
                case SiteID.CamsodaCom:
                case SiteID.AlphaporncamModels:
                case SiteID.AlphaporncamPorner:
                case SiteID.BongacamsCom:
                case SiteID.BongacamsCom_RU:
                case SiteID.XV:
                    track.IsAdultVideo = true;
                    break;
            }

            return track;
        }

        /// <summary>
        /// Puts each playlist's videos in its place in the list, as a job with no playlist step starts; false when
        /// the list holds no playlist.
        /// </summary>
        public static bool PutVideosInPlace(List<Track> tracks)
        {
            // The playlists are copied first so the list can be edited inside the loop; for
            // example, [A, P(x, y), B] becomes [A, x, y, B].
            var playlists = tracks.OfType<URLPlayListTrack>().ToList();
            foreach (var playlist in playlists)
            {
                int index = tracks.IndexOf(playlist);
                tracks.RemoveAt(index);
                tracks.InsertRange(index, playlist.VideoTracks);
            }
            return playlists.Count > 0;
        }

        public override void FillProperties(SettingsBase cProps)
        {
            if (_propertiesFilled)
            {
                return;
            }

            int wait = 0;

            // Polls up to 10 times at 500 ms, about 5 s in all, then fills the children whether or
            // not their parsers have completed.
            while (wait++ < 10 && VideoTracks.Any(t => !t.Parser.IsCompleted))
            {
                Thread.Sleep(500);
            }

            foreach (var track in VideoTracks)
            {
                track.FillProperties(cProps);
            }

            _propertiesFilled = true;
        }

        public override bool IsCalculating()
        {
            // A missing parser counts as still calculating.
            return Parser == null || !Parser.IsCompleted;
        }
    }
}

/*
 * Builds a download track from a site parser whose media info describes a single video, and
 * reports the track as still calculating until that parser completes. CreateURLTrack returns null
 * when the parser or its media info is missing, or when the info is not a single-video info, so
 * callers must check for null. The factory copies duration and title from the link info,
 * normalizes the title, marks detection as Ok and flags tracks from a fixed set of site IDs as
 * adult videos.
 */
using System;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;
using Common;
using AlvaLin;

namespace VideoConverter.Models.DownloadURL
{
    public class URLTrack : URLTrackBase
    {
        public MediaSiteParser Parser { get; private set; }

        public static URLTrack CreateURLTrack(string urlPath, MediaSiteParser parser)
        {
            if (parser == null)
            {
                return null;
            }

            if (parser.MediaInfo == null)
            {
                return null;
            }

            if (!(parser.MediaInfo is SingleVideoInfo))
            {
                return null;
            }

            var track = new URLTrack
                            {
                                Parser = parser,
                                LinkInfo = parser.MediaInfo as SingleVideoInfo,
                                URLPath = urlPath
                            };

            // The link info duration is taken as seconds, and a zero duration is replaced with the
            // converter's result for 1.
            track._duration = TimeSpan.FromSeconds(track.LinkInfo.m_duration);
            if (track._duration == TimeSpan.Zero)
            {
                track._duration = MicroSecsToTimeSpanConverter.Convert(1);
            }

            track._title = track.LinkInfo.m_title;
            // Truncation runs before the blank check, so a title whose first 200 characters are
            // all whitespace also ends up as the placeholder.
            if (track._title != null && track._title.Length > 200)
            {
                track._title = track._title.Substring(0, 200);
            }

            if (String.IsNullOrWhiteSpace(track._title))
            {
                track._title = QuavaLia.Untitled;
            }
            // Passed by reference so the call can rewrite the title after truncation.
            ConverterBase.ContainsUnwantedSymbols(ref track._title);
            track.DetectResult = DetectResultType.Ok;
            switch (parser.SiteID)
            {
                case SiteID.Zoig:
                case SiteID.Zoofiliya:
                case SiteID.Pornhd:
                case SiteID.Youporn:
                case SiteID.Porno_com:
                case SiteID.Porno_com_br:
                case SiteID.Beeg:
                case SiteID.Redtube:
                case SiteID.Pervertum:
                case SiteID.Spankwire:
                case SiteID.Xvideos:
                    track.IsAdultVideo = true;
                    break;
                default:
                    break;
            }
            return track;
        }

        public override bool IsCalculating()
        {
            // A track with no parser counts as still calculating.
            return Parser == null || !Parser.IsCompleted;
        }
    }
}

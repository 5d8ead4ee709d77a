using System;
using System.Linq;
using System.Threading;
using AlvaLin;
using Common;
using Common.DravotoDialogs;
using ConverterCommon.Models.Tracks;
using Toggling;
using VideoConverter.Models.DownloadURL;

namespace VideoConverter.Tools
{
    /// <summary>
    /// Parses the addresses the user adds off the UI thread and hands each single video on as a URL track,
    /// on the thread that created the manager; an address with no video, or whose server can't be reached, is told to the
    /// user there. A list of videos is one playlist track in a FoundlingBuild build (its row starts the videos' parsers),
    /// elsewhere an address each.
    /// </summary>
    public class ParseManager
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly IDravotoDialogShower _dialogShower;

        public ParseManager() : this(new DravotoDialogShower())
        {
        }

        public ParseManager(IDravotoDialogShower dialogShower)
        {
            _dialogShower = dialogShower;
        }

        public void Parse(string url, bool useCuda, Action<URLTrackBase> opened)
        {
            var parser = new MediaSiteParser(url);
            parser.DetectedUrl += (sender, result) =>
            {
                var list = parser.MediaInfo as ListVideoInfo;
                if (list != null && !Configuration.IsEnabled<FoundlingBuildConfigToggle>())
                {
                    list.m_videoInfo.ForEach(video => Parse(video.m_url, useCuda, opened));
                    return;
                }
                var track = list == null ? URLTrack.CreateURLTrack(url, parser, useCuda) : CreatePlaylist(url, parser, list, useCuda);
                if (track == null)
                {
                    if (result == MediaSiteParser.ParsingResult.NoLinks)
                    {
                        Post(() => _dialogShower.Show(QuavaLia.MsgTitleNoVideo, QuavaLia.MsgTextNoVideo));
                    }
                    else if (result == MediaSiteParser.ParsingResult.InternetProblems)
                    {
                        Post(() => _dialogShower.Show(QuavaLia.MsgTitleConnectionError, QuavaLia.MsgTextConnectionError));
                    }
                    return;
                }

                Post(() => opened(track));
            };
            parser.DetectUrlAsync();
        }

        /// <summary>
        /// The playlist track of a list: a URL track per video, each with its own parser, not started.
        /// </summary>
        private static URLTrack CreatePlaylist(string url, MediaSiteParser parser, ListVideoInfo list, bool useCuda)
        {
            var videoTracks = list.m_videoInfo.Select(video => new URLTrack(useCuda)
                { Parser = new MediaSiteParser(video.m_url), LinkInfo = video, URLPath = video.m_url, Title = video.m_title }).ToList();
            return URLPlayListTrack.CreateTrack(url, parser, useCuda, videoTracks);
        }

        private void Post(Action action)
        {
            if (_context != null)
            {
                _context.Post(_ => action(), null);
            }
            else
            {
                action();
            }
        }
    }
}

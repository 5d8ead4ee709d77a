using System;
using System.Threading;
using AlvaLin;
using Common;
using Common.DravotoDialogs;
using ConverterCommon.Models.Tracks;
using VideoConverter.Models.DownloadURL;

namespace VideoConverter.Tools
{
    /// <summary>
    /// Parses the addresses the user adds off the UI thread and hands each single video on as a URL track,
    /// on the thread that created the manager; an address with no video is told to the user there.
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
                var track = URLTrack.CreateURLTrack(url, parser, useCuda);
                if (track == null)
                {
                    if (result == MediaSiteParser.ParsingResult.NoLinks)
                    {
                        Post(() => _dialogShower.Show(QuavaLia.MsgTitleNoVideo, QuavaLia.MsgTextNoVideo));
                    }
                    return;
                }

                Post(() => opened(track));
            };
            parser.DetectUrlAsync();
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

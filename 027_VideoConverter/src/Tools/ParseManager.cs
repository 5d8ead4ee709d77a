using System;
using System.Threading;
using AlvaLin;
using ConverterCommon.Models.Tracks;
using VideoConverter.Models.DownloadURL;

namespace VideoConverter.Tools
{
    /// <summary>
    /// Parses the addresses the user adds off the UI thread and hands each single video on as a URL track,
    /// on the thread that created the manager.
    /// </summary>
    public class ParseManager
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public void Parse(string url, bool useCuda, Action<URLTrackBase> opened)
        {
            var parser = new MediaSiteParser(url);
            parser.DetectedUrl += (sender, result) =>
            {
                var track = URLTrack.CreateURLTrack(url, parser, useCuda);
                if (track == null)
                {
                    return;
                }

                if (_context != null)
                {
                    _context.Post(_ => opened(track), null);
                }
                else
                {
                    opened(track);
                }
            };
            parser.DetectUrlAsync();
        }
    }
}

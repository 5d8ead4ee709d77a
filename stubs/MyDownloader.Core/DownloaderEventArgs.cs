// Stand-in for the MyDownloader.Core fork's event arguments naming a downloader.
using System;

namespace MyDownloader.Core
{
    public class DownloaderEventArgs : EventArgs
    {
        public DownloaderEventArgs(IDownloader downloader)
        {
            Downloader = downloader;
        }

        public IDownloader Downloader { get; private set; }
    }
}

// Stand-in for the MyDownloader.Core fork's DownloadManager: keeps the downloads and reports their end.
using System;
using System.Collections.Generic;

namespace MyDownloader.Core
{
    public class DownloadManager : IDownloadManager
    {
        private static readonly DownloadManager _instance = new DownloadManager();
        private readonly List<IDownloader> _downloads = new List<IDownloader>();

        public static DownloadManager Instance
        {
            get { return _instance; }
        }

        public event EventHandler<DownloaderEventArgs> DownloadEnded;
        public event EventHandler<DownloaderEventArgs> DownloadRemoved;

        public IDownloader Add(ResourceLocation location, string localFile, bool autoStart, int segmentCount)
        {
            var downloader = new Downloader(location, localFile);
            Add(downloader, autoStart);
            return downloader;
        }

        public void Add(IDownloader downloader, bool autoStart)
        {
            lock (_downloads)
            {
                if (!_downloads.Contains(downloader))
                    _downloads.Add(downloader);
            }
            var d = downloader as Downloader;
            if (d != null)
                d.Ended = OnDownloadEnded;
            if (autoStart)
                downloader.Start();
        }

        public void RemoveDownload(IDownloader downloader)
        {
            downloader.Pause();
            lock (_downloads)
            {
                _downloads.Remove(downloader);
            }
            var handler = DownloadRemoved;
            if (handler != null)
                handler(this, new DownloaderEventArgs(downloader));
        }

        private void OnDownloadEnded(IDownloader downloader)
        {
            var handler = DownloadEnded;
            if (handler != null)
                handler(this, new DownloaderEventArgs(downloader));
        }
    }
}

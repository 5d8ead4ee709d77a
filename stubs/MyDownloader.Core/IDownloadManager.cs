// Stand-in for the MyDownloader.Core fork's download manager interface.
using System;

namespace MyDownloader.Core
{
    public interface IDownloadManager
    {
        event EventHandler<DownloaderEventArgs> DownloadEnded;
        event EventHandler<DownloaderEventArgs> DownloadRemoved;
        IDownloader Add(ResourceLocation location, string localFile, bool autoStart, int segmentCount);
        void Add(IDownloader downloader, bool autoStart);
        void RemoveDownload(IDownloader downloader);
    }
}

/*
 * Looks up a known downloader by its video URL.
 */
using MyDownloader.Core;

namespace DownloaderCommon
{
    public interface IPersistentDownloaders
    {
        IDownloader GetDownloader(string videoUrl);
    }
}

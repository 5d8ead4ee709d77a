/*
 * Processed amount and speed from IProcessed, plus a write-only speed limit.
 */
namespace DownloaderCommon.Actions
{
    public interface IDownloadInfo : IProcessed
    {
        int SpeedLimit { set; }
    }
}

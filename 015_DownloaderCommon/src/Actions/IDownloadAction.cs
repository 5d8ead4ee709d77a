namespace DownloaderCommon.Actions
{
    public interface IDownloadAction : IAction, IWaitable, IPausable, IDownloadInfo
    {
    }
}

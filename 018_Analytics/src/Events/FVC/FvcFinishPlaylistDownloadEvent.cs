namespace Analytics.Events.FVC
{
    public class FvcFinishPlaylistDownloadEvent : IEvent
    {
        public FvcFinishPlaylistDownloadEvent(int checkedFilesCount, int downloadedFilesCount)
        {
            CheckedFilesCount = checkedFilesCount;
            DownloadedFilesCount = downloadedFilesCount;
        }

        public int CheckedFilesCount { get; }
        public int DownloadedFilesCount { get; }
    }
}

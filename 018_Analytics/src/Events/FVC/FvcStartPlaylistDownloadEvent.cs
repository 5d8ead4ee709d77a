namespace Analytics.Events.FVC
{
    public class FvcStartPlaylistDownloadEvent : IEvent
    {
    }
}

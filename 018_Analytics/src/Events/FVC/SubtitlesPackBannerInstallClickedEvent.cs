namespace Analytics.Events.FVC
{
    public class SubtitlesPackBannerInstallClickedEvent : IEvent
    {
    }
}

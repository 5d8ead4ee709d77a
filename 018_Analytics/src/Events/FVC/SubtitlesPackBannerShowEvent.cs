namespace Analytics.Events.FVC
{
    public class SubtitlesPackBannerShowEvent : IEvent
    {
    }
}

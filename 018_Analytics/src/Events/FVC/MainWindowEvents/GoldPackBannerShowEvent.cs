namespace Analytics.Events.FVC.MainWindowEvents
{
    public class GoldPackBannerShowEvent : IEvent
    {
    }
}

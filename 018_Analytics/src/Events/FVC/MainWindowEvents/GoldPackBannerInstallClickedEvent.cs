namespace Analytics.Events.FVC.MainWindowEvents
{
    public class GoldPackBannerInstallClickedEvent : IEvent
    {
    }
}

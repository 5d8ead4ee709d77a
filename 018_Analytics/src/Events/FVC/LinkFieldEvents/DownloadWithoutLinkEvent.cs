namespace Analytics.Events.FVC.LinkFieldEvents
{
    public class DownloadWithoutLinkEvent : IEvent
    {
    }
}

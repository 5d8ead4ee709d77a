namespace Analytics.Events.FVC.LinkFieldEvents
{
    public class DownloadWithLinkEvent : IEvent
    {
    }
}

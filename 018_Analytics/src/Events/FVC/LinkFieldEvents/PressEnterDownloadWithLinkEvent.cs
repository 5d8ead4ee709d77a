namespace Analytics.Events.FVC.LinkFieldEvents
{
    public class PressEnterDownloadWithLinkEvent : IEvent
    {
    }
}

namespace Analytics.Events.FVC.LinkFieldEvents
{
    public class PressEnterDownloadWithoutLinkEvent : IEvent
    {
    }
}

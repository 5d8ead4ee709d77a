namespace Analytics.Events.FVC.LinkFieldEvents
{
    public class NotActivatedFormatsAreaEvent : IEvent
    {
    }
}

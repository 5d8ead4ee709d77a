namespace Analytics.Events.FVC.LinkFieldEvents
{
    public class LinkFieldClearEvent : IEvent
    {
    }
}

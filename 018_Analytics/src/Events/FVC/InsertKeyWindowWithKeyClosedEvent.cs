namespace Analytics.Events.FVC
{
    public class InsertKeyWindowWithKeyClosedEvent : IEvent
    {
    }
}

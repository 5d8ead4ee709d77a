namespace Analytics.Events.FVC
{
    public class ShowInsertKeyWindowEvent : IEvent
    {
    }
}

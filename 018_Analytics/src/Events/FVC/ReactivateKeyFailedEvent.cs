namespace Analytics.Events.FVC
{
    public class ReactivateKeyFailedEvent : IEvent
    {
    }
}

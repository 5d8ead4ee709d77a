namespace Analytics.Events.FVC
{
    public class KeyActivationProcessStartedEvent : IEvent
    {
    }
}

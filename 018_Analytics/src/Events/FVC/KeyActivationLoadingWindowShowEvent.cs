namespace Analytics.Events.FVC
{
    public class KeyActivationLoadingWindowShowEvent : IEvent
    {
    }
}

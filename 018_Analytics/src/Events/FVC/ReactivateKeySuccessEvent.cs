namespace Analytics.Events.FVC
{
    public class ReactivateKeySuccessEvent : IEvent
    {
    }
}

namespace Analytics.Events.FVC
{
    public class ReactivateKeyShowEvent : IEvent
    {
    }
}

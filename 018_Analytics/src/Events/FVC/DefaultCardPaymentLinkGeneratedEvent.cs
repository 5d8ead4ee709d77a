namespace Analytics.Events.FVC
{
    public class DefaultCardPaymentLinkGeneratedEvent : IEvent
    {
    }
}

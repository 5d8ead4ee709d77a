namespace Analytics.Events.FVC
{
    public class DefaultPaypalPaymentLinkGeneratedEvent : IEvent
    {
    }
}

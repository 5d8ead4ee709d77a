/*
 * Marker event with no members; its type alone identifies it.
 */
namespace Analytics.Events.FVC
{
    public class DefaultPaddlePaymentLinkGeneratedEvent : IEvent
    {
    }
}

/*
 * Marker event with no members; its type alone identifies it.
 */
namespace Analytics.Events.ProductUpdater
{
    public class CloseByCrossPushOfferEvent : IEvent
    {
    }
}

/*
 * Marker event with no members; its type alone identifies it.
 */
namespace Analytics.Events.FVD.PremiumPack
{
    public class FvdShowOfferEvent : IEvent
    {
    }
}

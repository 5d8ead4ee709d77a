/*
 * Marker event with no members; its type alone identifies it.
 */
namespace Analytics.Events.FVD.FvdRemoveBrandingAttentionPopup
{
    public class FvdRemoveBrandingAttentionPopupShowEvent : IEvent
    {
    }
}

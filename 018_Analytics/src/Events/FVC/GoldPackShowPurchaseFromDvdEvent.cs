/*
 * Data-free event; neither sender here handles this type.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackShowPurchaseFromDvdEvent : IEvent
    {
        public GoldPackShowPurchaseFromDvdEvent()
        {
        }
    }
}

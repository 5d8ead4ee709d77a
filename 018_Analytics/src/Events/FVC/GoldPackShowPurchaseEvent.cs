/*
 * Data-free event; neither sender here maps it, so Send returns false.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackShowPurchaseEvent : IEvent
    {
        public GoldPackShowPurchaseEvent()
        {
        }
    }
}

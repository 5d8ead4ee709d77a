/*
 * Data-free event; both senders here return false for it.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackShowPurchaseFromAdsEvent : IEvent
    {
        public GoldPackShowPurchaseFromAdsEvent()
        {
        }
    }
}

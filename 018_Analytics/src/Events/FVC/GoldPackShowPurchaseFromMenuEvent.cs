/*
 * Data-free event that both senders here pass over with false.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackShowPurchaseFromMenuEvent : IEvent
    {
        public GoldPackShowPurchaseFromMenuEvent()
        {
        }
    }
}

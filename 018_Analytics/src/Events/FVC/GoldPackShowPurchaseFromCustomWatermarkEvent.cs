/*
 * Data-free event; the user-behaviour sender reports it as the purchase form, labelled with its
 * source.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackShowPurchaseFromCustomWatermarkEvent : IEvent
    {
        public GoldPackShowPurchaseFromCustomWatermarkEvent()
        {
        }
    }
}

/*
 * Data-free event with no mapping in either sender shown here.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackShowPurchaseFromConversionEvent : IEvent
    {
        public GoldPackShowPurchaseFromConversionEvent()
        {
        }
    }
}

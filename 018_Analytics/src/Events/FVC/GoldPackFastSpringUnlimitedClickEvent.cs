/*
 * Payment click event sharing "Go to the payment system" with the three other click types.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackFastSpringUnlimitedClickEvent : CustomWatermarkTaggedEvent
    {
        public GoldPackFastSpringUnlimitedClickEvent(bool isCustomWatermark) : base(isCustomWatermark)
        {
        }
    }
}

/*
 * Payment click event; the user-behaviour sender reports it as "Go to the payment system".
 */
namespace Analytics.Events.FVC
{
    public class GoldPackFastSpringOneYearClickEvent : CustomWatermarkTaggedEvent
    {
        public GoldPackFastSpringOneYearClickEvent(bool isCustomWatermark) : base(isCustomWatermark)
        {
        }
    }
}

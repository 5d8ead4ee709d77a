/*
 * Payment click event; its watermark flag is not part of what either sender posts.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackPayPalOneYearClickEvent : CustomWatermarkTaggedEvent
    {
        public GoldPackPayPalOneYearClickEvent(bool isCustomWatermark) : base(isCustomWatermark)
        {
        }
    }
}

/*
 * Event carrying one format string, set by the constructor and exposed read-only.
 */
namespace Analytics.Events.FVC
{
    public class ClickContinueWithLowQualityOnQualityNotificationPopupEvent : IEvent
    {
        public ClickContinueWithLowQualityOnQualityNotificationPopupEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}

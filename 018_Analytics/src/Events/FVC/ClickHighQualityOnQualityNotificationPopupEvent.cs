/*
 * Event carrying one format string, set by the constructor and read-only.
 */
namespace Analytics.Events.FVC
{
    public class ClickHighQualityOnQualityNotificationPopupEvent : IEvent
    {
        public ClickHighQualityOnQualityNotificationPopupEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}

/*
 * Marker event with no data; its type alone says what happened.
 */
namespace Analytics.Events.FVC
{
    public class FeedbackBannerClosedEvent : IEvent
    {
        public FeedbackBannerClosedEvent()
        {
        }
    }
}

/*
 * Marker event with no data; neither sender here maps its type.
 */
namespace Analytics.Events.FVC
{
    public class FeedbackBannerShownEvent : IEvent
    {
        public FeedbackBannerShownEvent ()
        {
        }
    }
}

using Analytics;
using Analytics.Events.FVC;
using GAnalytics.Common;

namespace VideoConverter.Services
{
    /// <summary>
    /// Sends the feedback popup's events (shown, rated, closed) to the feedback collector as its application events.
    /// </summary>
    public class FeedbackAnalyticsSender : IAnalyticsSender
    {
        private readonly IAnalyticsCollectorProvider _collectorProvider;

        public FeedbackAnalyticsSender(IAnalyticsCollectorProvider collectorProvider)
        {
            _collectorProvider = collectorProvider;
        }

        public bool Send(IEvent @event, long elapsed)
        {
            switch (@event)
            {
                case FeedbackBannerShownEvent _:
                    _collectorProvider.GetInstance().Send(ApplicationEvents.FVC_FeedbackShowBanner);
                    break;
                case FeedbackSentEvent e:
                    _collectorProvider.GetInstance().Send(ApplicationEvents.FVC_SendFeedback, e.Rate);
                    break;
                case FeedbackBannerClosedEvent _:
                    _collectorProvider.GetInstance().Send(ApplicationEvents.FVC_FeedbackCloseBanner);
                    break;
                default:
                    return false;
            }
            return true;
        }
    }
}

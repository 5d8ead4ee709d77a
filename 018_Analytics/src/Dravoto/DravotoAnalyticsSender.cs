/*
 * Turns three application events into Dravoto records and posts them as JSON to a backend URL.
 * Send matches the event's runtime type and builds a DravotoAnalyticsEvent from the stored user
 * id, a fixed event type and one value taken from the event. It then hands the record to
 * SendDravotoAnalyticsEvent, which drops it when sending is disabled and otherwise starts an
 * unawaited HTTP POST.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Analytics.Events.FVC;
using Analytics.Events.FVD;


namespace Analytics.Dravoto
{
    public class DravotoAnalyticsSender : IAnalyticsSender
    {
        #region Private fields

        private readonly HttpClient _httpClient;
        private readonly string _backendUrl;
        private readonly string _userId;
        private readonly bool _isAllowedSendToServer;

        #endregion

        #region Constructors

        public DravotoAnalyticsSender(
            HttpClient httpClient,
            string backendUrl,
            string userId,
            AnalyticsProperties.UserBehaviour analyticProperties)
        {
            _httpClient = httpClient;
            _backendUrl = backendUrl;
            _userId = userId;
            // The permission is read once here, so later changes to the properties object are not
            // seen by this sender.
            _isAllowedSendToServer = analyticProperties.AllowedSendToServer;
        }

        #endregion

        #region Implementation of IAnalyticsSender

        public bool Send(IEvent @event, long elapsed)
        {
            switch(@event) {
                case ConvertWithFileEvent convertWithFileEvent:
                    SendDravotoAnalyticsEvent(
                        new DravotoAnalyticsEvent(_userId, "convert_with", convertWithFileEvent.MediaDescription));
                    break;

                case OpenWithFileEvent openWithFileEvent:
                    SendDravotoAnalyticsEvent(
                        new DravotoAnalyticsEvent(_userId, "open_with", openWithFileEvent.MediaDescription));
                    break;

                case PasteUrlEvent pasteUrlEvent:
                    SendDravotoAnalyticsEvent(
                        new DravotoAnalyticsEvent(_userId, "paste_url", pasteUrlEvent.Url));
                    break;

                default:
                    return false;
            }

            // True means the event type was recognised; it is returned even when sending is
            // disabled and nothing is posted.
            return true;
        }

        #endregion

        #region Private methods

        private void SendDravotoAnalyticsEvent(DravotoAnalyticsEvent @event)
        {
            if(!_isAllowedSendToServer) {
                return;
            }

            var stringContent = new StringContent(@event.ToJson());

            // The POST is not awaited and its response is never read. The continuation runs only
            // when the task faults and does nothing, so a failed post never reaches the caller.
            _httpClient.PostAsync(_backendUrl, stringContent)
                .ContinueWith(task => {
                }, TaskContinuationOptions.OnlyOnFaulted);
        }

        #endregion
    }
}

/*
 * Reports user actions to a fixed analytics endpoint. Send maps each recognised event type to a
 * UserBehaviourEvent with a readable name and an optional label, stamped with the user, session
 * and country given at construction. SendUserBehaviourEvent then posts it as JSON. Unrecognised
 * events make Send return false, so the caller knows nothing was sent. The post is started but not
 * awaited.
 */
using Analytics.Events.FVC;
using System.Net.Http;
using System.Threading.Tasks;

namespace Analytics.UserBehaviour
{
    public class UserBehaviourAnalyticsSender : IAnalyticsSender
    {
        private const string AnalyticsBackendUrl = "http://staging-analytic-users.example/events_receiver.php";

        private readonly HttpClient _httpClient;
        private readonly string _userId;
        private readonly string _sessionId;
        private readonly string _userCountry;

        /// <summary>
        /// No argument is checked; a null client only fails, with a NullReferenceException, when
        /// the first mapped event is sent.
        /// </summary>
        public UserBehaviourAnalyticsSender(HttpClient httpClient, string userId, string sessionId, string userCountry)
        {
            _httpClient = httpClient;
            _userId = userId;
            _sessionId = sessionId;
            _userCountry = userCountry;
        }

        public bool Send(IEvent @event, long elapsed)
        {
            switch (@event)
            {
                case FvcOpenedEvent  _:
                    SendUserBehaviourEvent(new UserBehaviourEvent(_userId, _sessionId, "Open FVC", _userCountry));
                    break;
                case CustomWatermarkShowBannerEvent _:
                    SendUserBehaviourEvent(new UserBehaviourEvent(_userId, _sessionId, "Show CustomerWatermark notification popup", _userCountry));
                    break;
                // The label records where the purchase form was opened from, which separates this
                // case from other purchase-form sources.
                case GoldPackShowPurchaseFromCustomWatermarkEvent _:
                    SendUserBehaviourEvent(new UserBehaviourEvent(_userId, _sessionId, "Show GoldPack purchase form", "From CustomerWatermark notification popup", _userCountry));
                    break;
                // All four payment clicks share one name and no label, so the backend cannot tell
                // the provider or plan apart; their watermark flag is not sent.
                case GoldPackFastSpringUnlimitedClickEvent _:
                case GoldPackFastSpringOneYearClickEvent _:
                case GoldPackPayPalUnlimitedClickEvent _:
                case GoldPackPayPalOneYearClickEvent _:
                    SendUserBehaviourEvent(new UserBehaviourEvent(_userId, _sessionId, "Go to the payment system", _userCountry));
                    break;
                // Window and command events send their name as the label under a shared event
                // name, for example "Open window" with the window's name.
                case OpenWindowEvent e:
                    SendUserBehaviourEvent(new UserBehaviourEvent(_userId, _sessionId, "Open window", e.WindowName, _userCountry));
                    break;
                case CloseWindowEvent e:
                    SendUserBehaviourEvent(new UserBehaviourEvent(_userId, _sessionId, "Close window", e.WindowName, _userCountry));
                    break;
                case CommandExecutionStartedEvent e:
                    SendUserBehaviourEvent(new UserBehaviourEvent(_userId, _sessionId, "Execute command", e.CommandName, _userCountry));
                    break;
                // Unmapped events are neither serialized nor posted.
                default:
                    return false;
            }

            return true;
        }

        private void SendUserBehaviourEvent(UserBehaviourEvent @event)
        {
            // ToJson wraps the event in a one-element array, so the body is always a JSON array.
            var httpContent = new StringContent(@event.ToJson());
            // The empty continuation runs only on fault, so errors are swallowed and Send has
            // already returned true.
            _httpClient.PostAsync(AnalyticsBackendUrl, httpContent)
                .ContinueWith(rm =>
                {
                }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}

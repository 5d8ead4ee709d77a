/*
 * Holds one user-behaviour record and serializes it for the backend. The four-argument constructor
 * delegates to the full one with an empty label, so events without a label send "" rather than
 * null.
 */
using Newtonsoft.Json;

namespace Analytics.UserBehaviour
{
    internal class UserBehaviourEvent
    {
        public string UserId { get; }
        public string SessionId { get; }
        public string EventName { get; }
        public string EventLabel { get; }
        public string UserCountry { get; }

        public UserBehaviourEvent(
            string userId,
            string sessionId,
            string eventName,
            string userCountry)
            : this(userId, sessionId, eventName, string.Empty, userCountry)
        {
        }

        public UserBehaviourEvent(
            string userId,
            string sessionId,
            string eventName,
            string eventLabel,
            string userCountry)
        {
            UserId = userId;
            SessionId = sessionId;
            EventName = eventName;
            EventLabel = eventLabel;
            UserCountry = userCountry;
        }

        public string ToJson()
        {
            // Wrapped in an array; null values are written as JSON null, and keys are the C#
            // property names such as UserId.
            return JsonConvert.SerializeObject(new UserBehaviourEvent[] { this }, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Include
            });
        }
    }
}

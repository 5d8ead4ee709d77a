/*
 * Holds one outgoing analytics record: a user id, an event type and a description of any type.
 * ToJson serializes it with Newtonsoft.Json under the keys user_guid, event_type and
 * event_description.
 */
using Newtonsoft.Json;


namespace Analytics.Dravoto
{
    public class DravotoAnalyticsEvent
    {
        #region Constructors

        public DravotoAnalyticsEvent(string userId, string eventType, object description)
        {
            UserId = userId;
            EventType = eventType;
            Description = description;
        }

        #endregion

        [JsonProperty("user_guid")]
        public string UserId { get; }

        [JsonProperty("event_type")]
        public string EventType { get; }

        [JsonProperty("event_description")]
        public object Description { get; }

        #region Public methods

        public string ToJson()
        {
            // Null members are omitted, so a null description produces JSON without
            // event_description.
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        #endregion
    }
}

/*
 * Holds one Amplitude event as a JSON-mapped object. The constructor copies the user, session,
 * location and version fields from CommonAmplitudeEventParameters and wraps the two cohort values
 * in a UserProperties. ToJson stamps the current time just before serializing. Keys on the wire
 * come from the JsonProperty attributes, not from the C# names.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Analytics.Amplitude
{
    internal class AmplitudeEvent
    {
        [JsonProperty("country")]
        public string Country { get; private set; }

        [JsonProperty("region")]
        public string Region { get; private set; }

        [JsonProperty("city")]
        public string City { get; private set; }

        [JsonProperty("os_version")]
        public string OsVersion { get; private set; }

        [JsonProperty("app_version")]
        public string AppVersion { get; private set; }

        [JsonProperty("language")]
        public string Language { get; private set; }

        [JsonProperty("user_id")]
        public string UserId { get; private set; }

        /// <summary>
        /// Assigned from a long in the parameters, which widens implicitly to double.
        /// </summary>
        [JsonProperty("session_id")]
        public double SessionId { get; private set; }

        [JsonProperty("event_type")]
        public string EventType { get; private set; }

        [JsonProperty("user_properties")]
        public UserProperties UserProperties { get; private set; }

        /// <summary>
        /// Stays null when no properties are passed, and ToJson then omits the event_properties
        /// key.
        /// </summary>
        [JsonProperty("event_properties")]
        public Dictionary<string, string> EventProperties { get; private set; }

        [JsonProperty("time")]
        public double Time { get; private set; }

        /// <summary>
        /// parameters is read without a null check, so it must be supplied.
        /// </summary>
        public AmplitudeEvent(
            string eventType,
            CommonAmplitudeEventParameters parameters,
            Dictionary<string, string> eventProperties = null)
        {
            EventType = eventType;
            UserId = parameters.UserId;
            SessionId = parameters.SessionId;
            UserProperties = new UserProperties(parameters.CohortDay, parameters.CohortWeek);
            Language = parameters.Language;
            Country = parameters.Country;
            Region = parameters.Region;
            City = parameters.City;
            AppVersion = parameters.AppVersion;
            OsVersion = parameters.OsVersion;
            EventProperties = eventProperties;
        }

        public string ToJson()
        {
            // Milliseconds since the Unix epoch in UTC, set on every ToJson call rather than at
            // construction; one second after midnight on 1 January 1970 gives 1000.
            Time = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;

            // Null properties are dropped, so missing location or version fields simply do not
            // appear in the JSON.
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }
    }
}

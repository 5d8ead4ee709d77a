/*
 * Builds one event record from an event type and the shared user and session values, and turns it
 * into JSON text when GetEscapedString is called. Both constructors end in the one that reads an
 * ICommonAnalyticsParameters, so the field copying lives in one place. The serialized key names
 * come from the JsonProperty attributes, not from the C# property names.
 */
using System;
using System.Collections.Generic;
using GAnalytics.Parameters;
using Newtonsoft.Json;

namespace GAnalytics
{
    public class AmplitudeParameter : IParameter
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
        /// Stored as a double although the source value is a long; session ids up to 2^53 convert
        /// exactly.
        /// </summary>
        [JsonProperty("session_id")]
        public Double SessionId { get; private set; } 

        [JsonProperty("event_type")]
        public string EventType { get; private set; } 

        [JsonProperty("user_properties")]
        public UserProperties UserProperties { get; private set; } 

        [JsonProperty("event_properties")]
        public Dictionary<string, string> EventProperties { get; private set; } 

        /// <summary>
        /// Zero until GetEscapedString runs, which overwrites it on every call.
        /// </summary>
        [JsonProperty("time")]
        public Double Time { get; private set; } 

        /// <summary>
        /// Packs the loose values into a CommonAnalyticsParameters and passes no event properties,
        /// so event_properties is left out of the JSON.
        /// </summary>
        public AmplitudeParameter(string eventType, 
            string userId, string cohortDay, string cohortWeek, 
            long sessionId, string language, string country, 
            string region, string city, string version,
            string osVersion) : this(eventType, new CommonAnalyticsParameters
            {
                UserId = userId,
                SessionId = sessionId,
                CohortDay = cohortDay,
                CohortWeek = cohortWeek,
                Language = language,
                Country = country,
                Region = region,
                City = city,
                AppVersion = version,
                OsVersion = osVersion
            })
        {
            
        }

        /// <summary>
        /// properties must not be null, since each of its members is read here; ShortAppName is the
        /// one member not copied.
        /// </summary>
        public AmplitudeParameter(string eventType, ICommonAnalyticsParameters properties, Dictionary<string,string> eventProperties = null)
        {
            EventType = eventType;
            UserId = properties.UserId;
            SessionId = properties.SessionId;
            UserProperties = new UserProperties(properties.CohortDay, properties.CohortWeek);
            Language = properties.Language;
            Country = properties.Country;
            Region = properties.Region;
            City = properties.City;
            AppVersion = properties.AppVersion;
            OsVersion = properties.OsVersion;
            EventProperties = eventProperties;
        }

        public string GetEscapedString()
        {
            // Milliseconds since the Unix epoch at the moment of serializing, with fractions kept;
            // 1.5 seconds past the epoch gives 1500.
            Time = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            // Null members, such as an absent EventProperties or a null City, are omitted instead
            // of being written as null.
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings{NullValueHandling = NullValueHandling.Ignore});
        }
    }
}

/*
 * Carries the two cohort values that AmplitudeEvent nests under user_properties; their JSON keys
 * are the property names CohortDay and CohortWeek.
 */
using Newtonsoft.Json;

namespace Analytics.Amplitude
{
    public class UserProperties
    {
        [JsonProperty(nameof(CohortDay))]
        public string CohortDay { get; private set; }

        [JsonProperty(nameof(CohortWeek))]
        public string CohortWeek { get; private set; }

        public UserProperties(string cohortDay, string cohortWeek)
        {
            CohortDay = cohortDay;
            CohortWeek = cohortWeek;
        }
    }
}

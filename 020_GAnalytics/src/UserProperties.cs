/*
 * Cohort values serialized as the nested user_properties object of AmplitudeParameter, under keys
 * matching the property names; null values are left out.
 */
namespace GAnalytics
{
    using Newtonsoft.Json;
    public class UserProperties
    {
        public UserProperties(string cohortDay, string cohortWeek)
        {
            CohortDay = cohortDay;
            CohortWeek = cohortWeek;
        }

        [JsonProperty("CohortDay")]
        public string CohortDay { get; private set; }

        [JsonProperty("CohortWeek")]
        public string CohortWeek { get; private set; }
    }
}

/*
 * Holds an analytics event payload that Newtonsoft.Json writes under the keys given in the
 * JsonProperty attributes; Checkout is written as the event category.
 */
using Newtonsoft.Json;

namespace Monetization.Model
{
    public class FastSpringPopupAnalyticsJson
    {
        [JsonProperty("event")]
        public string Event { get; set; }

        [JsonProperty("fsc-eventCategory")]
        public string Checkout { get; set; }

        [JsonProperty("fsc-eventAction")]
        public string EventAction { get; set; }

        [JsonProperty("fsc-paymentMethod")]
        public PaymentMethods PaymentMethod { get; set; }
    }
}

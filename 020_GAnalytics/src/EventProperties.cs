/*
 * Carries an event's price and provider as strings, serialized to JSON under the keys Price and
 * Provider.
 */
using Newtonsoft.Json;

namespace GAnalytics
{
    public class EventProperties
    {
        [JsonProperty("Price")]
        public string Price { get; private set; }

        [JsonProperty("Provider")]
        public string Provider { get; private set; }

        /// <summary>
        /// The private setters mean values come only from this constructor or from Json.NET when it
        /// deserializes.
        /// </summary>
        public EventProperties(string price, string provider)
        {
            Price = price;
            Provider = provider;
        }
    }
}

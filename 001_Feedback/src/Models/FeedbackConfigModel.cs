/*
 * JSON shape of the feedback switch read by FeedbackConfigProvider.
 */
using Newtonsoft.Json;

namespace Feedback.Models
{
    public class FeedbackConfigModel
    {
        /// <summary>
        /// A document without "Enabled" fails to deserialize rather than defaulting to false.
        /// </summary>
        [JsonProperty("Enabled", Required = Required.Always)]
        public bool IsFeedbackEnabled { get; set; }
    }
}

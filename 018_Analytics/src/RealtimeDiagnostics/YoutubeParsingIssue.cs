/*
 * Defines the JSON body for a YouTube parsing report, mapping each property to a lower-case,
 * underscore-separated field name.
 */
using System;
using Newtonsoft.Json;

namespace Analytics.RealtimeDiagnostics
{
    public class YoutubeParsingIssue
	{
        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("product_name")]
        public string ProductName { get; set; }

        [JsonProperty("product_version")]
        public string ProductVersion { get; set; }

        /// <summary>
        /// Null values are left out of the JSON, so reports sent without details carry no
        /// page_content or base_js keys.
        /// </summary>
        [JsonProperty("page_content", NullValueHandling = NullValueHandling.Ignore)]
        public string PageContent { get; set; }

        [JsonProperty("base_js", NullValueHandling = NullValueHandling.Ignore)]
        public string BaseJs { get; set; }
	}
}

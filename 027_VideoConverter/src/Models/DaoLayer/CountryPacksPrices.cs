/*
 * JSON model that holds one PackPrice for each of six packs and is read by Json.NET.
 */
using Newtonsoft.Json;

namespace VideoConverter.Models.DaoLayer
{
    [JsonObject]
    public class CountryPacksPrices
    {
        /// <summary>
        /// Required.Always makes deserialization fail when a pack is absent or null, so every pack
        /// needs its own price entry.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public PackPrice Gold { get; set; }

        [JsonProperty(Required = Required.Always)]
        public PackPrice RemoveBranding { get; set; }

        [JsonProperty(Required = Required.Always)]
        public PackPrice ToMP3 { get; set; }

        [JsonProperty(Required = Required.Always)]
        public PackPrice Subtitles { get; set; }

        [JsonProperty(Required = Required.Always)]
        public PackPrice SuperSpeed { get; set; }

        [JsonProperty(Required = Required.Always)] 
        public PackPrice Web { get; set; }
    }
}

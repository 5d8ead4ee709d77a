/*
 * JSON model of one pack's prices, in which both plan prices must be present and the discount
 * fields may be left out.
 */
using Newtonsoft.Json;


namespace VideoConverter.Models.DaoLayer
{
    [JsonObject]
    public class PackPrice
    {
        [JsonProperty(Required = Required.Always)]
        public double Unlimited { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double OneYear { get; set; }

        /// <summary>
        /// A discount field left out of the JSON keeps its default of 0.
        /// </summary>
        [JsonProperty(Required = Required.Default)]
        public double DiscountPrice { get; set; }

        [JsonProperty(Required = Required.Default)]
        public int Discount { get; set; }

        public PackPrice()
        {
        }
    }
}

using System.Collections.Generic;

namespace Monetization.Payments
{
    /// <summary>
    /// The query parameters of a payment link; empty values are left out of the link.
    /// </summary>
    public class PaymentQueryParametersModel
    {
        public string ProductName { get; set; }
        public string Price { get; set; }
        public string Currency { get; set; }
        public string Country { get; set; }
        public string Referrer { get; set; }
        public string SessionId { get; set; }
        public string Discount { get; set; }
        public IDictionary<string, string> Additional { get; } = new Dictionary<string, string>();

        public IEnumerable<KeyValuePair<string, string>> ToPairs()
        {
            yield return new KeyValuePair<string, string>("product", ProductName);
            yield return new KeyValuePair<string, string>("price", Price);
            yield return new KeyValuePair<string, string>("currency", Currency);
            yield return new KeyValuePair<string, string>("country", Country);
            yield return new KeyValuePair<string, string>("referrer", Referrer);
            yield return new KeyValuePair<string, string>("session", SessionId);
            yield return new KeyValuePair<string, string>("discount", Discount);
            foreach (var pair in Additional)
                yield return pair;
        }
    }
}

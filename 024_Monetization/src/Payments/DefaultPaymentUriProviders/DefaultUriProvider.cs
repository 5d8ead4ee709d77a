using System;
using System.Linq;

namespace Monetization.Payments.DefaultPaymentUriProviders
{
    /// <summary>
    /// Appends the payment parameters to a fixed base uri, keeping the query it already has.
    /// </summary>
    public class DefaultUriProvider : IUriProvider
    {
        private readonly Uri _baseUri;

        public DefaultUriProvider(Uri baseUri)
        {
            _baseUri = baseUri;
        }

        public Uri ProvideUri(PaymentQueryParametersModel parameters)
        {
            var query = string.Join("&", parameters.ToPairs()
                .Where(x => !string.IsNullOrEmpty(x.Value))
                .Select(x => $"{Uri.EscapeDataString(x.Key)}={Uri.EscapeDataString(x.Value)}"));
            var builder = new UriBuilder(_baseUri);
            var existing = builder.Query.TrimStart('?');
            builder.Query = string.IsNullOrEmpty(existing) ? query
                : string.IsNullOrEmpty(query) ? existing : existing + "&" + query;
            return builder.Uri;
        }
    }
}

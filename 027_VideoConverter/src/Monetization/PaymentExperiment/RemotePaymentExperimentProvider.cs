/*
 * Asks a remote direct-link service for a product's payment link and experiment variant, and
 * blocks until the answer arrives. The base address depends on whether the environment is
 * production. A previously stored variant, when one is given, goes out as the X-Experiment request
 * header. The service's variant comes back in that same header on a 301 response, with the link in
 * Location.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using Common.Tools;

namespace VideoConverter.Monetization.PaymentExperiment
{
    public class RemotePaymentExperimentProvider : IExperimentProvider
    {
        private const string ExperimentHeader = "X-Experiment";
        private readonly HttpClient _httpClient;
        private readonly string _directLinkServiceBaseUrl;

        public RemotePaymentExperimentProvider(IEnvironmentProvider environmentProvider, HttpClient httpClient)
        {
            _httpClient = httpClient;

            _directLinkServiceBaseUrl = environmentProvider.GetEnvironment() == ApplicationEnvironment.Production
                ? "https://direct.vendor.example"
                : "http://staging-direct.vendor.example";
        }

        public PaymentExperiment ProvideExperiment(string productName, string paymentButton, double paymentAmount, string country, string referrer, string experimentValue)
        {
            // The amount is formatted with the invariant culture, so 4.99 is sent with a dot
            // whatever the user's locale.
            string uri = $"{_directLinkServiceBaseUrl}/payment?" +
                         $"productName={productName}" +
                         $"&paymentButton={paymentButton}" +
                         $"&price={paymentAmount.ToString(CultureInfo.InvariantCulture)}" +
                         $"&country={country}" +
                         $"&referrer={referrer}";

            if (!string.IsNullOrEmpty(experimentValue))
            {
                AddExperimentHeader(experimentValue);
            }

            // .Result blocks the calling thread. A network failure surfaces as an
            // AggregateException wrapping an HttpRequestException or TaskCanceledException, which
            // is what GenerateLink in RemoteWebPaymentWithAnalytics filters on.
            var response = _httpClient.GetAsync(uri).Result;
            // Only a 301 counts as an answer, so the client must not follow redirects itself. Any
            // other status gives an empty variant and link, and the caller then builds the link
            // locally.
            if (response.StatusCode != HttpStatusCode.MovedPermanently && response.StatusCode != HttpStatusCode.MovedPermanently)
            {
                return new PaymentExperiment(string.Empty, string.Empty);
            }

            var link = string.Empty;
            var variant = string.Empty;
            // Without the experiment header, both fields stay empty even when a Location is
            // present.
            if (response.Headers.TryGetValues(ExperimentHeader, out var header))
            {
                variant = header.First();
                if (response.Headers.Location != null)
                    link = response.Headers.Location.AbsoluteUri;
            }

            return new PaymentExperiment(variant, link);
        }

        /// <summary>
        /// The header sits on the client's default headers, so every later request through that
        /// client carries it. Removing before adding keeps a single value. A call with an empty
        /// value leaves the previous value in place.
        /// </summary>
        private void AddExperimentHeader(string experimentValue)
        {
            if (!_httpClient.DefaultRequestHeaders.Contains(ExperimentHeader))
            {
                _httpClient.DefaultRequestHeaders.Add(ExperimentHeader, experimentValue);
                return;
            }

            _httpClient.DefaultRequestHeaders.Remove(ExperimentHeader);
            _httpClient.DefaultRequestHeaders.Add(ExperimentHeader, experimentValue);
        }
    }
}

/*
 * Turns application events into Amplitude HTTP API calls. Send matches the event type, builds an
 * AmplitudeEvent from the shared common parameters, and SendAmplitudeEvent posts it as a form
 * together with the API key. Only FvcOpenedEvent is mapped, and every other event makes Send
 * return false. The post is started but not awaited, so Send returns before the request completes.
 */
using Analytics.Events.FVC;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Analytics.Amplitude
{
    public class AmplitudeAnalyticsSender : IAnalyticsSender
    {
        private const string UrlAmplitudeApi = "https://api.amplitude.com/httpapi";

        private readonly string _apiKey;
        private readonly string _apiUrl;
        private readonly HttpClient _httpClient;
        private readonly CommonAmplitudeEventParameters _commonAmplitudeEventParameters;

        public AmplitudeAnalyticsSender(
            string apiKey,
            CommonAmplitudeEventParameters commonAmplitudeEventParameters,
            HttpClient httpClient,
            string apiUrl = UrlAmplitudeApi)
        {
            this._apiKey = apiKey;
            this._apiUrl = apiUrl;
            // The client and the common parameters are required; the API key and URL are stored as
            // given.
            this._httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            this._commonAmplitudeEventParameters = commonAmplitudeEventParameters ?? throw new ArgumentNullException(nameof(commonAmplitudeEventParameters));
        }

        public bool Send(IEvent @event, long elapsed)
        {
            switch (@event)
            {
                case FvcOpenedEvent _:
                    SendAmplitudeEvent(new AmplitudeEvent("open_fvc", _commonAmplitudeEventParameters));
                    break;
                default:
                    return false;
            }

            // True means the request was handed to the HTTP client, not that the server accepted
            // it.
            return true;
        }

        private void SendAmplitudeEvent(AmplitudeEvent amplitudeEvent)
        {
            // The body is form-encoded with two fields: the API key, and the event JSON from
            // ToJson, which stamps the send time.
            var httpContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("api_key", this._apiKey),
                new KeyValuePair<string, string>("event", amplitudeEvent.ToJson())
            });

            // The continuation runs only when the post faults and has an empty body, so a network
            // error never reaches Send or its caller.
            _httpClient.PostAsync(_apiUrl, httpContent)
                .ContinueWith(rm =>
                {
                }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}

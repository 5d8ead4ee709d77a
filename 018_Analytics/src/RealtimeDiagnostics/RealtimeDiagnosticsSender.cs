/*
 * Reports YouTube parsing issues to a diagnostics service. Send accepts only
 * YoutubeParsingIssueEvent, and SendYoutubeParsingEvent builds a YoutubeParsingIssue with the
 * country, product name and version, then posts it as JSON without awaiting the result. The
 * endpoint is fixed at construction, staging or production depending on the environment provider.
 */
using System;
using System.Net.Http;
using System.Text;
using Analytics.AnalyticsProperties;
using Analytics.Events.Common;
using Common.Tools;
using Newtonsoft.Json;

namespace Analytics.RealtimeDiagnostics
{
    public class RealtimeDiagnosticsSender : IAnalyticsSender
    {
        readonly HttpClient _httpClient;
        readonly string _country;
        readonly string _application;
        readonly string _appVersion;
        readonly Uri _baseAddress;
        readonly YoutubeIssues _youtubeIssues;
        /// <summary>
        /// Field initializers run before the constructor body, so both endpoints already exist when
        /// the constructor calls GetBaseAddress.
        /// </summary>
        readonly Uri _stagingApiEndpoint = new Uri("http://staging-analytics.example/api/v2.0/diagnostics/");
        readonly Uri _productionApiEndpoint = new Uri("https://analytics.example/api/v2.0/diagnostics/");

        public RealtimeDiagnosticsSender(
            HttpClient httpClient,
            string country,
            IEnvironmentProvider environmentProvider,
            string application,
            string appVersion,
            YoutubeIssues youtubeIssues)
        {
            _httpClient = httpClient;
            _baseAddress = GetBaseAddress(environmentProvider);
            _country = country;
            _application = application;
            _appVersion = appVersion;
            _youtubeIssues = youtubeIssues;
        }

        /// <summary>
        /// Returns true once the post is started and false for unsupported events; the country
        /// comes from the constructor, not from the event.
        /// </summary>
        public bool Send(IEvent @event, long elapsed)
        {
            switch (@event)
            {
                case YoutubeParsingIssueEvent e:
                    SendYoutubeParsingEvent(
                        e.Url.ToString(),
                        _country,
                        e.Type,
                        e.PageContent,
                        e.BaseJs
                    );
                    break;

                default:
                    // Event is not supported
                    return false;
            }

            // Event was sent
            return true;
        }

        void SendYoutubeParsingEvent(string url, string country, string issueType, string pageContent, string baseJs)
        {
            var eventData = new YoutubeParsingIssue {
                Url = url,
                Country = country,
                Type = issueType,
                ProductName = _application,
                ProductVersion = _appVersion
            };

            // Without this permission the page content and base script stay null, and the
            // null-ignoring attributes on YoutubeParsingIssue leave them out of the JSON entirely.
            if (_youtubeIssues.AllowToSendDetails)
            {
                eventData.PageContent = pageContent;
                eventData.BaseJs = baseJs;
            }

            var data = new StringContent(JsonConvert.SerializeObject(eventData), Encoding.UTF8, "application/json");
            // Because the base address ends with a slash, "youtube" is appended to the diagnostics
            // path; without that slash it would replace the last segment.
            _httpClient.PostAsync(new Uri(_baseAddress, "youtube"), data);
        }

        Uri GetBaseAddress(IEnvironmentProvider environmentProvider)
        {
            // Any environment other than Staging selects production.
            return environmentProvider.GetEnvironment() != ApplicationEnvironment.Staging ? _productionApiEndpoint : _stagingApiEndpoint;
        }
    }
}

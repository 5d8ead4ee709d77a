using System;
using System.Collections.Generic;
using System.Net.Http;
using Common.Tools;
using Common.Tools.Web;
using ProductUpdater.Model;

namespace ProductUpdater.Services
{
    /// <summary>
    /// Asks the URL distribution service for the online installer of an entry point and the
    /// user's segment; the answer's body is the installer's URL.
    /// </summary>
    public class UrlDistributionOnlineInstallerUrlProvider : IOnlineInstallerUrlProvider
    {
        private const string ProductionUrl = "http://url-distribution.example/installer";
        private const string StagingUrl = "http://staging-url-distribution.example/installer";
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly string _entryPoint;
        private readonly IHttpClient _httpClient;
        private readonly ISegmentProvider _segmentProvider;

        public UrlDistributionOnlineInstallerUrlProvider(IEnvironmentProvider environmentProvider, string entryPoint,
            IHttpClient httpClient, ISegmentProvider segmentProvider)
        {
            _environmentProvider = environmentProvider;
            _entryPoint = entryPoint;
            _httpClient = httpClient;
            _segmentProvider = segmentProvider;
        }

        public Uri GetOnlineInstallerUrl(IDravotoApplication application)
        {
            var url = _environmentProvider.GetEnvironment() == ApplicationEnvironment.Production ? ProductionUrl : StagingUrl;
            var content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                {"entryPoint", _entryPoint},
                {"segment", _segmentProvider.GetSegment()}
            });
            var response = _httpClient.PostAsync(new Uri(url), content).Result.EnsureSuccessStatusCode();
            return new Uri(response.Content.ReadAsStringAsync().Result.Trim());
        }
    }
}

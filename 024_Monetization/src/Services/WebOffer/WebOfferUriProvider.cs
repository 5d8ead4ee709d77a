/*
 * Builds the address of the mega pack prices page, picking a staging or a production base address
 * by environment and carrying the encoded data in the query.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Common.Tools;

namespace Monetization.Services.WebOffer
{
    public class WebOfferUriProvider : IWebOfferUriProvider
    {
        private readonly Uri _baseUri;
        private readonly bool _isTestMode;

        public WebOfferUriProvider(IEnvironmentProvider environmentProvider)
        {
            // Any environment other than Production counts as test mode, and test mode also adds
            // isTestMode=true to every query.
            _isTestMode = environmentProvider.GetEnvironment() != ApplicationEnvironment.Production;
            _baseUri = _isTestMode 
                ? new Uri("http://staging-direct.offers.example")
                : new Uri("https://direct.offers.example");
        }

        public Uri ProvideUri(string data)
        {
            var queryParameters = new Dictionary<string, string>() { { "data", data } };

            if (_isTestMode)
            {
                queryParameters.Add("isTestMode", "true");
            }

            const string path = "/prices/megapack";

            var uriBuilder = new UriBuilder(_baseUri)
            {
                Path = path,
                Query = new FormUrlEncodedContent(queryParameters).ReadAsStringAsync().Result
            };

            return uriBuilder.Uri;
        }
    }
}

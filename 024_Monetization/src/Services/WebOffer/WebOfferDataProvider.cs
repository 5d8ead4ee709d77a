/*
 * Collects the user, session, application, system, location and experiment details that travel
 * with the web offer link. The constructor only stores its inputs. Provide combines them with a
 * few global sources into a new WebOfferData on every call, then tags its event properties as a
 * web offer.
 */
using Analytics;
using Common;
using Common.Tools;
using Newtonsoft.Json;
using System;
using System.Globalization;
using Toggling;

namespace Monetization.Services.WebOffer
{
    public class WebOfferDataProvider : IWebOfferDataProvider
    {
        private readonly int? _localServerPort;
        private readonly ApplicationSettings _applicationSettings;
        private readonly GeoIpData _geoIpData;
        private readonly IPaymentParametersBuilder _paymentParametersBuilder;
        private readonly DateTime _installationDate;
        private readonly IAnalytics _analytics;

        public WebOfferDataProvider(int? localServerPort,
            ApplicationSettings applicationSettings,
            GeoIpData geoIpData,
            IPaymentParametersBuilder paymentParametersBuilder,
            DateTime installationDate,
            IAnalytics analytics)
        {
            _localServerPort = localServerPort;
            _applicationSettings = applicationSettings;
            _geoIpData = geoIpData;
            _paymentParametersBuilder = paymentParametersBuilder;
            _installationDate = installationDate;
            _analytics = analytics;
        }

        public WebOfferData Provide()
        {
            var data = new WebOfferData
            {
                UserId = _applicationSettings.UserID.ToString(),
                SessionId = _applicationSettings.SessionId.ToString(),
                Application = _applicationSettings.CurrentApplicationShortName.ToLower(),
                ApplicationName = Configuration.IsEnabled<FoundlingBuildConfigToggle>() ? "Foundling" : _applicationSettings.CurrentApplication.ToString(),
                ApplicationVersion = _applicationSettings.TargetedVersion,
                OsVersion = FriendlyOsVersion.VersionString,
                Language = CultureInfo.GetCultureInfo(_applicationSettings.Culture).TwoLetterISOLanguageName,
                Country = _geoIpData.Country,
                Region = _geoIpData.Region,
                City = _geoIpData.City,
                InstallationDate = _installationDate.ToUniversalTime().ToString("yyyyMMdd"),
                EventProperties = _paymentParametersBuilder.GetAdditionalParameters(),
                Experiments = _paymentParametersBuilder.GetExperimentsParameters(),
                LocalServerPort = _localServerPort,
                ElapsedMilliseconds = _analytics.GetElapsedMillis(),
            };

            const string offerTypeKey = "offer_type";
            const string webOfferType = "web";

            // Added after the rest of the payload is built, to the collection returned by
            // GetAdditionalParameters, so every payload returned carries offer_type set to web.
            data.EventProperties.Add(offerTypeKey, webOfferType);

            return data;
        }
    }
}

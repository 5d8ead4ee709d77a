/*
 * Builds the card payment link, preferring a link chosen by the remote experiment service and
 * otherwise building one on the client. The backend path reads the product's stored variant from
 * the registry, sends it to the experiment provider, and saves and reports any new variant. The
 * local path reports a default-link event and formats the price itself. The referrer set on the
 * backend path is kept in a field so the fallback link carries it too.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Analytics;
using Analytics.Events.FVC;
using Common.Experiments.Tools;
using Common.Tools;
using Common.Tools.PaymentLinkExperiments;
using Monetization.Payments.DefaultPaymentUriProviders;
using VideoConverter.Monetization.Analytics;
using VideoConverter.Monetization.PaymentExperiment;

namespace VideoConverter.Monetization
{
    public class RemoteWebPaymentWithAnalytics : WebPaymentWithAnalytics
    {
        private readonly string _productName;
        private readonly double _paymentAmount;
        private readonly string _userGuid;
        private readonly string _country;
        private readonly IExperimentProvider _remotePaymnetExperimentProvider;
        private readonly IRegedit _experimentRegedit;
        /// <summary>
        /// Holds the last variant returned by the service, which is empty when it assigned none.
        /// </summary>
        private string _experimentVariant;
        private readonly IUriProvider _uriProvider;
        private readonly IExtendablePaymentParametersBuilder _parametersBuilder;
        private readonly IAnalytics _analytics;
        /// <summary>
        /// Stays empty until GenerateLinkOnBackend runs with a non-empty user GUID.
        /// </summary>
        private string _referrer = string.Empty;

        public RemoteWebPaymentWithAnalytics(string productName, double paymentAmount, string userGuid, string country,
            IExperimentProvider remotePaymnetExperimentProvider, IWebPaymentAnalyticsSender webPaymentAnalyticsSender, IRegedit experimentRegedit, IUriProvider uriProvider, IExtendablePaymentParametersBuilder parametersBuilder, IAnalytics analytics)
            : base(webPaymentAnalyticsSender)
        {
            _productName = productName;
            _paymentAmount = paymentAmount;
            _userGuid = userGuid;
            _country = country;
            _remotePaymnetExperimentProvider = remotePaymnetExperimentProvider;
            _experimentRegedit = experimentRegedit;
            _uriProvider = uriProvider;
            _parametersBuilder = parametersBuilder;
            _analytics = analytics;
        }

        public override string GenerateLink()
        {
            var link = string.Empty;
            try
            {
                // Only network failures and timeouts are swallowed, seen as the inner exception of
                // the AggregateException from the blocking request. Every other exception
                // propagates to the caller.
                link = GenerateLinkOnBackend();
            }
            catch (Exception e) when (e.InnerException is HttpRequestException || e.InnerException is TaskCanceledException)
            {
            }

            // An empty backend link, whether from a failure or from a non-redirect response, means
            // the locally built link is returned.
            return !string.IsNullOrEmpty(link) ? link : GenerateLinkLocally();
        }

        private string GenerateLinkLocally()
        {
            _analytics.HandleEvent(new DefaultCardPaymentLinkGeneratedEvent());
            // The Default_link case records that the fallback link was used for this product.
            _parametersBuilder.AppendExperimentInfo(new PaymentExperimentInfo(_productName, "Default_link"));

            // The amount becomes a whole number of hundredths. For example, 19.99 rounds to 19.99,
            // times 100 is 1999, and it is sent as "1999".
            var priceString = Convert.ToInt32(Math.Round(Convert.ToDecimal(_paymentAmount, CultureInfo.InvariantCulture), 2) * 100).ToString();
            var parameters = new global::Monetization.Payments.PaymentQueryParametersModel
            {
                Price = priceString,
                Referrer = _referrer,
                ProductName = _productName
            };

            return _uriProvider.ProvideUri(parameters).AbsoluteUri;
        }


        private string GenerateLinkOnBackend()
        {
            // The referrer is an object with one GA property holding the analytics session GUID,
            // serialized by ObjectToBase64EncodedJsonSerializator. It is set before the request so
            // the local fallback still carries it if the request fails.
            if (!string.IsNullOrEmpty(_userGuid))
                _referrer = ObjectToBase64EncodedJsonSerializator.Serialize(new { GA = AnalyticSessionGuid.ToString() });

            var paymantExperimentStorage = new PaymentLinkExperimentsStorage(_experimentRegedit);
            var containsPaymentExperimentInfo = paymantExperimentStorage.Contains(_productName);
            var experimentVariant = string.Empty;

            if (containsPaymentExperimentInfo)
                experimentVariant = paymantExperimentStorage.GetExperimentValue(_productName);

            // An empty experimentVariant means no stored variant exists, and the provider then
            // adds no new header.
            PaymentExperiment.PaymentExperiment paymentExperiment = _remotePaymnetExperimentProvider.ProvideExperiment(_productName, "card", _paymentAmount, _country, _referrer, experimentVariant);

            _experimentVariant = paymentExperiment.Variant;

            if (!string.IsNullOrEmpty(_experimentVariant))
            {
                // Saves and reports only when the variant is new for this product or differs from
                // the stored one, so repeat calls with the same variant add no experiment info.
                if (!containsPaymentExperimentInfo || !paymantExperimentStorage.GetExperimentValue(_productName).Equals(_experimentVariant))
                {
                    paymantExperimentStorage.SaveExperiment(_productName, _experimentVariant);
                    _parametersBuilder.AppendExperimentInfo(new PaymentExperimentInfo(_productName, _experimentVariant));
                }
            }


            return paymentExperiment.Link;
        }
    }
}

/*
 * Creates the two web payments offered for one product: PayPal and card. PayPal is built exactly
 * as in PaymentFactory. The card payment asks the remote experiment service for its link and falls
 * back to a locally built card-provider link. Card-link experiment variants persist in a registry
 * key under LocalMachine. The offer currency is read on each call rather than fixed at
 * construction.
 */
using System.Net.Http;
using Analytics;
using Common.Experiments.Tools;
using Common.Monetization;
using Common.Tools;
using Common.Tools.Monetization;
using Monetization.Payments;
using Monetization.Payments.DefaultPaymentUriProviders;

namespace VideoConverter.Monetization.PaymentExperiment
{
    public class RemotePaymentFactory : IPaymentFactory
    {
        private const string FastspringUriString = "https://sites.fastspring.com/obsania/product/";
        /// <summary>
        /// Registry key, relative to LocalMachine, where PaymentLinkExperimentsStorage keeps one
        /// variant per product name.
        /// </summary>
        private const string PaymentByCardExperimentsPath = "Software\\Dravoto\\MiroVia\\Payments\\Card";

        private readonly string _payPalProductId;
        private readonly string _fastSpringUrlEnd;
        private readonly double _paymentAmount;
        private readonly System.Guid _userGuid;
        private readonly string _country;
        private readonly string _cultureName;
        private readonly IWebPaymentAnalyticsSender _webPaymentAnalyticsSender;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly IOfferCurrencyProvider _currencyProvider;
        private readonly IExtendablePaymentParametersBuilder _parametersBuilder;
        private readonly IAnalytics _analytics;
        private readonly HttpClient _httpClient;
        private readonly IExperimentProvider _paymnetExperimentProvider;

        public RemotePaymentFactory(string payPalProductId, string fastSpringUrlEnd, double paymentAmount, System.Guid userGuid, string cultureName, string country, IExperimentProvider paymnetExperimentProvider, IWebPaymentAnalyticsSender webPaymentAnalyticsSender, IEnvironmentProvider environmentProvider, IOfferCurrencyProvider currencyProvider, IExtendablePaymentParametersBuilder parametersBuilder, IAnalytics analytics, HttpClient httpClient)
        {
            _payPalProductId = payPalProductId;
            _fastSpringUrlEnd = fastSpringUrlEnd;
            _paymentAmount = paymentAmount;
            _userGuid = userGuid;
            _cultureName = cultureName;
            _country = country;
            _paymnetExperimentProvider = paymnetExperimentProvider;
            _webPaymentAnalyticsSender = webPaymentAnalyticsSender;
            _environmentProvider = environmentProvider;
            _currencyProvider = currencyProvider;
            _parametersBuilder = parametersBuilder;
            _analytics = analytics;
            _httpClient = httpClient;
        }

        public IWebPayment GetPayPalPayment()
        {
            // The currency code is looked up here, so a currency change after construction applies
            // to the next payment created.
            return new ServerSuppliedPayPalPaymentWithAnalytics(_payPalProductId, _paymentAmount, _cultureName, _webPaymentAnalyticsSender, _environmentProvider, _analytics, _httpClient, _currencyProvider.GetCurrency().ToCurrencyCode());
        }

        public IWebPayment GetCardWebPayment()
        {
            // _fastSpringUrlEnd is passed as the product name. It is both the product sent to the
            // remote service and the key for stored variants. The URI provider based on
            // FastspringUriString is used only when the remote link comes back empty.
            return new RemoteWebPaymentWithAnalytics(_fastSpringUrlEnd, _paymentAmount, _userGuid.ToString(), _country, _paymnetExperimentProvider, _webPaymentAnalyticsSender, new Regedit(Hive.LocalMachine, PaymentByCardExperimentsPath), new FastspringUriProvider(_currencyProvider, new System.Uri(FastspringUriString)), _parametersBuilder, _analytics);
        }
    }
}

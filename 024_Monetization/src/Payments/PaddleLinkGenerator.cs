/*
 * Generates a Paddle checkout link. A default checkout uri is picked by environment, the offer's
 * product is mapped to its canonical id, and for three products an advanced subscription with
 * first- and next-period prices is attached. The payment also gets the analytics objects, the
 * shared HTTP client and the session guid before its link is generated.
 */
using System;
using System.Net.Http;
using Common.Tools;
using Monetization.Payments;
using Monetization.Payments.DefaultPaymentUriProviders;
using Monetization.Payments.PriceProvidersInterfaces;

namespace Monetization.Payments
{
    public class PaddleLinkGenerator: ILinkGenerator
    {
        private const string DefaultProductionUriString = "https://pay.paddle.com/checkout/599767?quantity_variable=0";
        private const string DefaultStagingUriString = "https://sandbox-pay.paddle.com/checkout/1677?quantity_variable=0";
 
        private readonly string _country;
        private readonly IWebPaymentAnalyticsSender _webPaymentAnalyticsSender;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly Analytics.IAnalytics _analytics;
        private readonly HttpClient _httpClient;
        private readonly ISubscriptionPricesProvider _pricesProvider;

        public PaddleLinkGenerator(string country, IWebPaymentAnalyticsSender webPaymentAnalyticsSender, 
            IEnvironmentProvider environmentProvider, Analytics.IAnalytics analytics, HttpClient httpClient, ISubscriptionPricesProvider pricesProvider)
        {
            _country = country;
            _webPaymentAnalyticsSender = webPaymentAnalyticsSender;
            _environmentProvider = environmentProvider;
            _analytics = analytics;
            _httpClient = httpClient;
            _pricesProvider = pricesProvider;
        }

        public string GenerateLinkFor(IPaymentInfo paymentInfo)
        {
            // The production checkout uri is used only when the environment is Production; any
            // other environment gets the sandbox uri.
            DefaultUriProvider uriProvider = new DefaultUriProvider(new Uri(_environmentProvider.GetEnvironment() 
                == ApplicationEnvironment.Production ? DefaultProductionUriString : DefaultStagingUriString));

            var product = paymentInfo.Offer.Product;
            var advancedSubscription = GetAdvancedSubscription(paymentInfo);
            var payment = new PaddlePayment(_webPaymentAnalyticsSender, _environmentProvider, OfferNameToCanonicalProductIdMapping.GetCanonicalProductId(product),
                _country, uriProvider, _analytics, this._httpClient, advancedSubscription);
            payment.SetPaymentSessionGuid(paymentInfo.PaymentSessionId);
            return payment.GenerateLink();
        }

        /// <summary>
        /// Returns null for every product except the three listed, so most payments carry no
        /// advanced subscription. Prices are read from the provider when the link is built, not at
        /// construction.
        /// </summary>
        private IAdvancedSubscription GetAdvancedSubscription(IPaymentInfo paymentInfo)
        {
            switch (paymentInfo.Offer.Product)
            {
                case Products.FacMegaPackMonthly:
                    // Monthly charges the initial short-period price first and the regular
                    // short-period price afterwards. Yearly does the same with the long-period
                    // prices.
                    return new PaddleAdvancedSubscription { FirstPeriodPrice = _pricesProvider.GetInitialShortPeriodPrice(), NextPeriodPrice = _pricesProvider.GetShortPeriodPrice() };
                case Products.FacMegaPackYearly:
                    return new PaddleAdvancedSubscription { FirstPeriodPrice = _pricesProvider.GetInitialLongPeriodPrice(), NextPeriodPrice = _pricesProvider.GetLongPeriodPrice() };
                case Products.FvcMegaPackTrial:
                    // The trial charges the initial short-period price once and zero for every
                    // later period.
                    return new PaddleAdvancedSubscription { FirstPeriodPrice = _pricesProvider.GetInitialShortPeriodPrice(), NextPeriodPrice = decimal.Zero };
                default:
                    return null;
            }
        }
    }
}

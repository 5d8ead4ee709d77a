/*
 * Creates the PayPal and card web payments for one product without any remote experiment. The card
 * payment is a two-step payment built from the URL end, the amount, the user GUID and the current
 * currency code. The PayPal payment is identical to the one RemotePaymentFactory builds. Settings
 * are fixed at construction, but the currency is queried anew for every payment created.
 */
using System;
using System.Net.Http;
using Analytics;
using Common.Monetization;
using Common.Tools;
using Common.Tools.Monetization;
using Monetization.Payments;
using VideoConverter.Monetization.Analytics;

namespace VideoConverter.Monetization
{
    public class PaymentFactory : IPaymentFactory
    {
        readonly IEnvironmentProvider _environmentProvider;
        readonly double _paymentAmount;
        readonly string _cultureName;
        readonly Guid _userGuid;
        readonly IWebPaymentAnalyticsSender _webPaymentAnalyticsSender;
        private readonly string _payPalProductId;
        private readonly string _fastSpringUrlEnd;
        private readonly IOfferCurrencyProvider _currencyProvider;
        private readonly IAnalytics _analytics;
        private readonly HttpClient _httpClient;

        public PaymentFactory(string payPalProductId, string fastSpringUrlEnd, IEnvironmentProvider environmentProvider, double paymentAmount, string cultureName, Guid userGuid, IWebPaymentAnalyticsSender webPaymentAnalyticsSender, IOfferCurrencyProvider currencyProvider, IAnalytics analytics, HttpClient httpClient)
        {
            _payPalProductId = payPalProductId;
            _fastSpringUrlEnd = fastSpringUrlEnd;
            _environmentProvider = environmentProvider;
            _paymentAmount = paymentAmount;
            _cultureName = cultureName;
            _userGuid = userGuid;
            _webPaymentAnalyticsSender = webPaymentAnalyticsSender;
            _currencyProvider = currencyProvider;
            _analytics = analytics;
            _httpClient = httpClient;
        }

        public IWebPayment GetPayPalPayment()
        {
            return new ServerSuppliedPayPalPaymentWithAnalytics(_payPalProductId, _paymentAmount, _cultureName, _webPaymentAnalyticsSender, _environmentProvider, _analytics, _httpClient, _currencyProvider.GetCurrency().ToCurrencyCode());
        }

        public IWebPayment GetCardWebPayment()
        {
            // The user GUID is passed in its default string form, with 32 hex digits in hyphenated
            // 8-4-4-4-12 groups.
            return FastSpringPaymentWithAnalytics.CreateTwoStepPayment(_fastSpringUrlEnd, _webPaymentAnalyticsSender, _paymentAmount, _userGuid.ToString(), _currencyProvider.GetCurrency().ToCurrencyCode());
        }
    }
}

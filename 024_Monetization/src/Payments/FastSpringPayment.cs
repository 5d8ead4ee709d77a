using System;
using Common.Tools;
using Monetization.Payments.DefaultPaymentUriProviders;

namespace Monetization.Payments
{
    /// <summary>
    /// The FastSpring store checkout: one step goes straight to the order, two steps to the product page.
    /// </summary>
    public class FastSpringPayment : UriPayment
    {
        private const string StoreUriString = "https://sites.fastspring.example/dravoto/";
        private const string TestStoreUriString = "https://sites.fastspring.example/dravoto/test/";

        private FastSpringPayment(string storeUri, string productId, IWebPaymentAnalyticsSender webPaymentAnalyticsSender, decimal amount,
            string orderId, string currency)
            : base(webPaymentAnalyticsSender, new DefaultUriProvider(new Uri(storeUri + productId)), productId, amount, currency, null, 0)
        {
            Parameters.Additional["referrer_order"] = orderId;
        }

        public static FastSpringPayment CreateOneStepPayment(string productId, IWebPaymentAnalyticsSender webPaymentAnalyticsSender,
            decimal amount, string orderId, string currency)
        {
            return new FastSpringPayment(StoreUriString + "instant/", productId, webPaymentAnalyticsSender, amount, orderId, currency);
        }

        public static FastSpringPayment CreateTwoStepTestStorePayment(string productId, IWebPaymentAnalyticsSender webPaymentAnalyticsSender,
            decimal amount, string orderId, string currency)
        {
            return new FastSpringPayment(TestStoreUriString + "product/", productId, webPaymentAnalyticsSender, amount, orderId, currency);
        }
    }
}

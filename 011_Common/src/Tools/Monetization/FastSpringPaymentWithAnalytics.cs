using System;
using System.Globalization;

namespace Common.Tools.Monetization
{
    /// <summary>
    /// The FastSpring store's product page for one product; the link carries the price, currency,
    /// order and the analytics key, which is handed to the analytics sender when the link is made.
    /// </summary>
    public class FastSpringPaymentWithAnalytics : WebPaymentWithAnalytics
    {
        private const string StoreUriString = "https://sites.fastspring.example/dravoto/";

        private readonly Uri _productUri;
        private readonly double _amount;
        private readonly string _orderId;
        private readonly string _currency;

        private FastSpringPaymentWithAnalytics(Uri productUri, IWebPaymentAnalyticsSender webPaymentAnalyticsSender, double amount,
            string orderId, string currency)
            : base(webPaymentAnalyticsSender)
        {
            _productUri = productUri;
            _amount = amount;
            _orderId = orderId;
            _currency = currency;
        }

        public static FastSpringPaymentWithAnalytics CreateTwoStepPayment(string productId, IWebPaymentAnalyticsSender webPaymentAnalyticsSender,
            double amount, string orderId, string currency)
        {
            return new FastSpringPaymentWithAnalytics(new Uri(StoreUriString + "product/" + productId), webPaymentAnalyticsSender,
                amount, orderId, currency);
        }

        public override string GenerateLink()
        {
            WebPaymentAnalyticsSender?.Send(AnalyticSessionGuid);
            var builder = new UriBuilder(_productUri)
            {
                Query = "price=" + _amount.ToString("0.00", CultureInfo.InvariantCulture)
                        + "&currency=" + Uri.EscapeDataString(_currency ?? string.Empty)
                        + "&referrer_order=" + Uri.EscapeDataString(_orderId ?? string.Empty)
                        + "&session=" + AnalyticSessionGuid
            };
            return builder.Uri.AbsoluteUri;
        }
    }
}

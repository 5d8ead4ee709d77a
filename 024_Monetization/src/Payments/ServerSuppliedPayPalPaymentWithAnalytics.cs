using System;
using System.Net.Http;
using Analytics;
using Common.Tools;
using Monetization.Payments.DefaultPaymentUriProviders;

namespace Monetization.Payments
{
    /// <summary>
    /// A pack's one-time PayPal checkout at the given amount.
    /// </summary>
    public class ServerSuppliedPayPalPaymentWithAnalytics : ServerSuppliedPayPalPayment
    {
        private const string PayPalUriString = "https://www.paypal.com/cgi-bin/webscr?cmd=_xclick&business=paypal%40vendor.example&no_shipping=1";

        public ServerSuppliedPayPalPaymentWithAnalytics(string productId, double amount, string culture,
            IWebPaymentAnalyticsSender webPaymentAnalyticsSender, IEnvironmentProvider environmentProvider, IAnalytics analytics,
            HttpClient httpClient, string currency)
            : base(productId, (decimal)amount, culture, webPaymentAnalyticsSender, environmentProvider, analytics, httpClient, currency,
                new DefaultUriProvider(new Uri(PayPalUriString)), null, 0)
        {
        }
    }
}

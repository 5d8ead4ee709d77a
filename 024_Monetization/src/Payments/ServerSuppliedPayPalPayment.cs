using System.Globalization;
using System.Net.Http;
using Analytics;
using Common.Tools;
using Monetization.Payments.DefaultPaymentUriProviders;

namespace Monetization.Payments
{
    /// <summary>
    /// The PayPal checkout; subscription terms go in the link as PayPal's trial and regular terms.
    /// </summary>
    public class ServerSuppliedPayPalPayment : UriPayment
    {
        public ServerSuppliedPayPalPayment(string productId, decimal amount, string culture, IWebPaymentAnalyticsSender webPaymentAnalyticsSender,
            IEnvironmentProvider environmentProvider, IAnalytics analytics, HttpClient httpClient, string currency,
            IUriProvider defaultUriProvider, PayPalAdvancedSubscriptionModel subscription, double discountAmount)
            : base(webPaymentAnalyticsSender, defaultUriProvider, productId, amount, currency, null, (decimal)discountAmount)
        {
            Parameters.Additional["lc"] = culture;
            if (subscription != null)
            {
                Parameters.Additional["a1"] = subscription.FirstPaymentPrice.ToString("0.00", CultureInfo.InvariantCulture);
                Parameters.Additional["p1"] = subscription.FirstPeriodLength.ToString(CultureInfo.InvariantCulture);
                Parameters.Additional["t1"] = subscription.FirstPeriodTimeUnit;
                Parameters.Additional["a3"] = subscription.AfterPaymentPrice.ToString("0.00", CultureInfo.InvariantCulture);
            }
        }
    }
}

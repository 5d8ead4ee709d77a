using System.Globalization;
using System.Net.Http;
using Analytics;
using Common.Tools;
using Monetization.Payments.DefaultPaymentUriProviders;

namespace Monetization.Payments
{
    /// <summary>
    /// The Paddle checkout; a subscription's first and next period prices go in the link.
    /// </summary>
    public class PaddlePayment : UriPayment
    {
        public PaddlePayment(IWebPaymentAnalyticsSender webPaymentAnalyticsSender, IEnvironmentProvider environmentProvider, string productId,
            string country, IUriProvider uriProvider, IAnalytics analytics, HttpClient httpClient, IAdvancedSubscription advancedSubscription)
            : base(webPaymentAnalyticsSender, uriProvider, productId, 0, null, country, 0)
        {
            Parameters.Price = null;
            if (advancedSubscription != null)
            {
                Parameters.Additional["first_period_price"] = advancedSubscription.FirstPeriodPrice.ToString("0.00", CultureInfo.InvariantCulture);
                Parameters.Additional["next_period_price"] = advancedSubscription.NextPeriodPrice.ToString("0.00", CultureInfo.InvariantCulture);
            }
        }
    }
}

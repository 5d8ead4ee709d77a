using Common.Tools;
using Monetization.Payments.DefaultPaymentUriProviders;

namespace Monetization.Payments
{
    public class DirectContextualCommercePayment : UriPayment
    {
        public DirectContextualCommercePayment(IWebPaymentAnalyticsSender webPaymentAnalyticsSender, decimal price, IUriProvider uriProvider,
            string productId, string country, decimal discountAmount)
            : base(webPaymentAnalyticsSender, uriProvider, productId, price, null, country, discountAmount)
        {
        }
    }
}

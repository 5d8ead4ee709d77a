using Common.Tools;
using Monetization.Payments.DefaultPaymentUriProviders;

namespace Monetization.Payments
{
    /// <summary>
    /// The shopping cart checkout; the cart's data goes in the link as base64 json.
    /// </summary>
    public class ShoppingCartPayment : UriPayment
    {
        public ShoppingCartPayment(IWebPaymentAnalyticsSender webPaymentAnalyticsSender, decimal price, IUriProvider uriProvider,
            string productId, string country, decimal discountAmount, object additionalData, object finalStateData = null)
            : base(webPaymentAnalyticsSender, uriProvider, productId, price, null, country, discountAmount)
        {
            if (additionalData != null)
                Parameters.Additional["data"] = ToBase64Json(additionalData);
            if (finalStateData != null)
                Parameters.Additional["finalState"] = ToBase64Json(finalStateData);
        }
    }
}

/*
 * Builds the checkout link for an in-app payment. GenerateLinkFor reads the offer's product and
 * total price from the payment info and maps the product to its canonical product id. It adds the
 * country and collaborators fixed at construction, a per-product discount and the final-state data
 * from the provider. It then sets the payment session id on a new ShoppingCartPayment and returns
 * the link that object generates.
 */
using Common.Tools;
using Monetization.Payments.DefaultPaymentUriProviders;

namespace Monetization.Payments
{
    public class InAppLinkGenerator : ILinkGenerator
    {
        private readonly string _country;
        private readonly IWebPaymentAnalyticsSender _webPaymentAnalyticsSender;
        private readonly IUriProvider _uriProvider;
        private readonly IShoppingCartFinalStateDataProvider _shoppingCartFinalStateDataProvider;

        public InAppLinkGenerator(string country, IWebPaymentAnalyticsSender webPaymentAnalyticsSender, IUriProvider uriProvider,
            IShoppingCartFinalStateDataProvider shoppingCartFinalStateDataProvider)
        {
            _country = country;
            _webPaymentAnalyticsSender = webPaymentAnalyticsSender;
            _uriProvider = uriProvider;
            _shoppingCartFinalStateDataProvider = shoppingCartFinalStateDataProvider;
        }

        /// <summary>
        /// paymentInfo and its Offer must not be null, since Product and TotalPrice are read
        /// without checks; a new ShoppingCartPayment is built on each call.
        /// </summary>
        public string GenerateLinkFor(IPaymentInfo paymentInfo)
        {
            Products product = paymentInfo.Offer.Product;
            var link = new ShoppingCartPayment(_webPaymentAnalyticsSender, paymentInfo.Offer.TotalPrice, _uriProvider,
                OfferNameToCanonicalProductIdMapping.GetCanonicalProductId(product), _country,
                GetDiscountAmountForProduct(paymentInfo.Offer.Product), null, _shoppingCartFinalStateDataProvider.Provide(paymentInfo));
            link.SetPaymentSessionGuid(paymentInfo.PaymentSessionId);
            return link.GenerateLink();
        }

        /// <summary>
        /// Example: Products.EmbeddedService yields FastspringDiscountAmount, 19; every other
        /// product yields 0.
        /// </summary>
        private decimal GetDiscountAmountForProduct(Products product) => product == Products.EmbeddedService ? FastspringDiscountAmount : 0;

        private const decimal FastspringDiscountAmount = 19;
    }
}

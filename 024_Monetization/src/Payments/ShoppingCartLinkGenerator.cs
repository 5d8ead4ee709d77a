/*
 * Builds a shopping-cart payment link. The offer's total price, canonical product id, country and
 * a discount chosen by product go into the payment, along with the additional data the injected
 * provider builds from the payment info on every call. The country, analytics sender and uri
 * provider are fixed at construction. The session guid is set on the payment before its link is
 * generated.
 */
using Common.Tools;
using Monetization.Payments.DefaultPaymentUriProviders;

namespace Monetization.Payments
{
    public class ShoppingCartLinkGenerator : ILinkGenerator
    {
        private readonly string _country;
        private readonly IWebPaymentAnalyticsSender _webPaymentAnalyticsSender;
        private readonly IUriProvider _uriProvider;
        private readonly IShoppingCartAdditionalDataProvider _shoppingCartAdditionalDataProvider;

        public ShoppingCartLinkGenerator(string country, IWebPaymentAnalyticsSender webPaymentAnalyticsSender,
            IUriProvider uriProvider, IShoppingCartAdditionalDataProvider shoppingCartAdditionalDataProvider)
        {
            _country = country;
            _webPaymentAnalyticsSender = webPaymentAnalyticsSender;
            _uriProvider = uriProvider;
            this._shoppingCartAdditionalDataProvider = shoppingCartAdditionalDataProvider;
        }

        public string GenerateLinkFor(IPaymentInfo paymentInfo)
        {
            var product = paymentInfo.Offer.Product;
            var paymentPriceInUsd = paymentInfo.Offer.TotalPrice;
            var discountPaymentAmount = GetDiscountAmountForProduct(paymentInfo.Offer.Product);
            var payment = new ShoppingCartPayment(
                _webPaymentAnalyticsSender,
                paymentPriceInUsd,
                _uriProvider,
                OfferNameToCanonicalProductIdMapping.GetCanonicalProductId(product),
                _country,
                discountPaymentAmount,
                _shoppingCartAdditionalDataProvider.Provide(paymentInfo)
                );
            payment.SetPaymentSessionGuid(paymentInfo.PaymentSessionId);
            return payment.GenerateLink();
        }

        private decimal GetDiscountAmountForProduct(Products product)
        {
            // Only RedesignedMegaPackDiscounted gets a fixed discount of 19; every other product
            // gets 0.
            return product == Products.RedesignedMegaPackDiscounted ? 19 : 0;
        }
    }
}

/*
 * Builds a direct contextual-commerce payment link. The country, analytics sender and uri provider
 * are fixed at construction. Each call maps the offer's product to its canonical id, takes the
 * offer's total price, and adds a discount chosen by product. The payment session guid is then set
 * on the payment before its link is generated.
 */
using Common.Tools;
using Monetization.Payments.DefaultPaymentUriProviders;

namespace Monetization.Payments
{
    public class FvcFastSpringLinkGenerator : ILinkGenerator
    {
        private readonly string _country;
        private readonly IUriProvider _contextualCommerceUriProvider;
        private readonly IWebPaymentAnalyticsSender _webPaymentAnalyticsSender;

        public FvcFastSpringLinkGenerator(
            string country,
            IWebPaymentAnalyticsSender webPaymentAnalyticsSender,
            IUriProvider contextualCommerceUriProvider)
        {
            this._country = country;
            this._webPaymentAnalyticsSender = webPaymentAnalyticsSender;
            this._contextualCommerceUriProvider = contextualCommerceUriProvider;
        }

        public string GenerateLinkFor(IPaymentInfo paymentInfo)
        {
            var product = paymentInfo.Offer.Product;
            var paymentPriceInUsd = paymentInfo.Offer.TotalPrice;
            var discountPaymentAmount = GetDiscountAmountForProduct(paymentInfo.Offer.Product);
            var payment = new DirectContextualCommercePayment(
                            _webPaymentAnalyticsSender,
                            paymentPriceInUsd,
                            _contextualCommerceUriProvider,
                            OfferNameToCanonicalProductIdMapping.GetCanonicalProductId(product),
                            _country,
                            discountPaymentAmount);
            // Set on the payment before GenerateLink, the call that produces the returned link.
            payment.SetPaymentSessionGuid(paymentInfo.PaymentSessionId);
            return payment.GenerateLink();
        }

        private decimal GetDiscountAmountForProduct(Products product)
        {
            // Only FvcAudioConverterUnlimitedPackDiscounted gets a fixed discount of 19, passed
            // alongside the full total price. Every other product gets 0.
            return product == Products.FvcAudioConverterUnlimitedPackDiscounted ? 19 : 0;
        }
    }
}

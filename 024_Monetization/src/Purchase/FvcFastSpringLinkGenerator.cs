/*
 * Builds a FastSpring two-step payment link for an offer. The product is mapped to a store product
 * id, and the price, the currency code and the payment session id string are passed to the payment
 * object that generates the URL.
 */
using System;

using Common.Tools.Monetization;
using Common.Extensions;

namespace Monetization.Purchase
{
    public class FvcFastSpringLinkGenerator : ILinkGenerator
    {
        public string GenerateLinkFor(IPaymentInfo paymentInfo)
        {
            var p = FastSpringPaymentWithAnalytics.CreateTwoStepPayment(
                GetProductId(paymentInfo.Offer.Product),
                null,
                paymentInfo.Offer.Price,
                paymentInfo.PaymentSessionId.ToString(),
                paymentInfo.Offer.Currency.ToCurrencyCode());
            p.SetPaymentSessionGuid(paymentInfo.PaymentSessionId);
            return p.GenerateLink();
        }

        /// <summary>
        /// Only the two mega pack products map here; infinite pack products fall to the default
        /// branch and throw ArgumentOutOfRangeException.
        /// </summary>
        private static string GetProductId(Products product)
        {
            switch (product)
            {
                case Products.MegaPackUnlimited:
                    return "dravotovideoconvertermegapackunlimited";
                case Products.MegaPackOneYear:
                    return "dravotovideoconvertermegapack1year";
                case Products.Unknown:
                    throw new InvalidOperationException("Unknown product");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}

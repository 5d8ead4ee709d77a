/*
 * Builds a one-step web payment link for an offer. The offer's product is mapped to a fixed store
 * product id. A payment object is created from that id, the offer price and the payment session
 * id, and the link it generates is returned.
 */
using System;
using Common.Tools;
using Common.Tools.Monetization;

namespace Monetization.Purchase
{
    public class FastSpringLinkGenerator : ILinkGenerator
    {
        public string GenerateLinkFor(IPaymentInfo paymentInfo)
        {
            // The analytics sender argument is null.
            FastSpringPaymentWithAnalytics fastSpringPayment = FastSpringPaymentWithAnalytics.CreateOneStepPayment(
                GetProductId(paymentInfo.Offer.Product), (IWebPaymentAnalyticsSender)null,
                paymentInfo.Offer.Price, paymentInfo.PaymentSessionId.ToString());
            // Runs before GenerateLink, so the link is built with the session Guid already set.
            fastSpringPayment.SetPaymentSessionGuid(paymentInfo.PaymentSessionId);

            return fastSpringPayment.GenerateLink();
        }

        private static string GetProductId(Products product)
        {
            switch (product)
            {
                case Products.InfinitePackUnlimited:    return "dravotoaudioconverterinfinitepackunlimited";
                case Products.InfinitePackOneYear:      return "dravotoaudioconverterinfinitepack1year";
                case Products.MegaPackUnlimited:        return "dravotovideoconvertermegapackunlimited";
                case Products.MegaPackOneYear:          return "dravotovideoconvertermegapack1year";
                // A product left as Unknown fails here rather than producing a link.
                case Products.Unknown:                  throw new InvalidOperationException("Unknown product");
                // Any enum value without a case lands here, so each new product needs its own id.
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }
}

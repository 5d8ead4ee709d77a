/*
 * Builds a one-step FastSpring checkout link for the infinite-pack products. GenerateLinkFor maps
 * the offer's product to a store product id and passes it to the payment with the offer's total
 * price and currency. The payment session id is used twice: as the order id string and as the guid
 * stamped on the payment before the link is built.
 */
using System;

namespace Monetization.Payments
{
    public class FacFastSpringLinkGenerator: ILinkGenerator
    {
        public string GenerateLinkFor(IPaymentInfo paymentInfo)
        {
            var payment = FastSpringPayment.CreateOneStepPayment(
                productId: GetProductId(paymentInfo.Offer.Product),
                webPaymentAnalyticsSender: null,
                amount: paymentInfo.Offer.TotalPrice,
                orderId: paymentInfo.PaymentSessionId.ToString(),
                currency: paymentInfo.Offer.Currency.ToCurrencyCode());
            payment.SetPaymentSessionGuid(paymentInfo.PaymentSessionId);
            return payment.GenerateLink();
        }

        private static string GetProductId(Products product)
        {
            switch (product)
            {
                case Products.FacInfinitePackMonthly:
                    return "dravotoaudioconverterinfinitepackunlimited";
                case Products.FacInfinitePackYearly:
                    return "dravotoaudioconverterinfinitepack1year";
                // Unknown throws InvalidOperationException, and any product not listed throws
                // ArgumentOutOfRangeException, so only the monthly and yearly infinite packs can
                // produce a link.
                case Products.Unknown:
                    throw new InvalidOperationException("Unknown product");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}

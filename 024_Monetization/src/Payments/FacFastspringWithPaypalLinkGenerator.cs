/*
 * Builds an infinite-pack checkout link through a two-step FastSpring test-store payment, using
 * store product ids that differ from the one-step generator's. The payment session id serves as
 * the order id and as the guid set on the payment, and no analytics sender is passed.
 */
using System;

namespace Monetization.Payments
{
    public class FacFastspringWithPaypalLinkGenerator: ILinkGenerator
    {
        public string GenerateLinkFor(IPaymentInfo paymentInfo)
        {
            var payment = FastSpringPayment.CreateTwoStepTestStorePayment(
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
                    return "dravotoaudioconverterinfinitepackunlimitedppt";
                case Products.FacInfinitePackYearly:
                    return "dravotoaudioconverterinfinitepack1yearppt";
                // Only the two infinite-pack products map to an id. Unknown throws
                // InvalidOperationException, and any other product throws
                // ArgumentOutOfRangeException.
                case Products.Unknown:
                    throw new InvalidOperationException("Unknown product");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}

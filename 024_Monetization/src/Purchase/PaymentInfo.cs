/*
 * Immutable IPaymentInfo holding the session GUID and offer exactly as passed in, without null
 * checks.
 */
using System;

namespace Monetization.Purchase
{
    public class PaymentInfo : IPaymentInfo
    {
        public PaymentInfo(Guid paymentSessionId, IOffer offer)
        {
            PaymentSessionId = paymentSessionId;
            Offer = offer;
        }

        public Guid PaymentSessionId { get; }
        public IOffer Offer { get; }
    }
}

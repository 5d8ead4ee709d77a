/*
 * Pairs an offer with the GUID that identifies its payment session.
 */
using System;

namespace Monetization.Purchase
{
    public interface IPaymentInfo
    {
        Guid PaymentSessionId { get; }

        IOffer Offer { get; }
    }
}

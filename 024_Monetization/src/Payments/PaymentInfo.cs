using System;

namespace Monetization.Payments
{
    /// <summary>
    /// Pairs one payment session id with the offer being paid and where it was opened from.
    /// </summary>
    public class PaymentInfo : IPaymentInfo
    {
        public PaymentInfo(Guid paymentSessionId, IOffer offer, MegaPackPurchaseFormSource? source = null)
        {
            PaymentSessionId = paymentSessionId;
            Offer = offer;
            Source = source;
        }

        public PaymentInfo(IPaymentSessionIdProvider paymentSessionIdProvider, IOffer offer, MegaPackPurchaseFormSource? source = null)
            : this(paymentSessionIdProvider.Provide(), offer, source)
        {
        }

        public Guid PaymentSessionId { get; }
        public IOffer Offer { get; }
        public MegaPackPurchaseFormSource? Source { get; }
        public OfferwallTunnel Tunnel { get; set; }
    }
}

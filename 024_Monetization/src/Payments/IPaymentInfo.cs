using System;

namespace Monetization.Payments
{
    public interface IPaymentInfo
    {
        Guid PaymentSessionId { get; }
        IOffer Offer { get; }
        MegaPackPurchaseFormSource? Source { get; }
        OfferwallTunnel Tunnel { get; }
    }
}

using System;

namespace Monetization.Payments
{
    public interface IPaymentSessionIdProvider
    {
        Guid Provide();
    }
}

using System;

namespace Monetization.Payments
{
    /// <summary>
    /// Tells that a purchase completed; the argument may carry the payment session id.
    /// </summary>
    public interface INotifier
    {
        event Action<object> Notify;
    }
}

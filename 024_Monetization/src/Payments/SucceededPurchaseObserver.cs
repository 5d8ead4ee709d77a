using System;

namespace Monetization.Payments
{
    /// <summary>
    /// Tells the selling wizards that a purchase completed, with its payment session id when the notice carries one.
    /// </summary>
    public class SucceededPurchaseObserver : INotifier
    {
        public event Action<object> Notify;

        public void HandlePurchaseCompleted(object paymentSession)
        {
            Notify?.Invoke(paymentSession);
        }
    }
}

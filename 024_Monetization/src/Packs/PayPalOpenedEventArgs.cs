/*
 * Carries the payment information given when PayPal is opened to event handlers, read-only.
 */
using System;
using Monetization.Payments;

namespace Monetization.Packs
{
    public class PayPalOpenedEventArgs : EventArgs
    {
        public PayPalOpenedEventArgs(IPaymentInfo paymentInfo)
        {
            PaymentInfo = paymentInfo;
        }

        public IPaymentInfo PaymentInfo { get; }
    }
}

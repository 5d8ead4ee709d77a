/*
 * Carries the payment information for a pay-button click to event handlers, read-only after
 * construction.
 */
using System;
using Monetization.Payments;
using Monetization.Services.TextProviders.AdditionalItems;

namespace Monetization.Packs
{
    public class PayButtonClickedEventArgs : EventArgs
    {
        public PayButtonClickedEventArgs(IPaymentInfo paymentInfo)
        {
            PaymentInfo = paymentInfo;
        }

        public IPaymentInfo PaymentInfo { get; }
    }
}

/*
 * Carries a completed payment's information and an optional license key to event handlers.
 */
using System;
using Monetization.Payments;

namespace Monetization.Packs
{
    public class SuccessfulPaymentEventArgs : EventArgs
    {
        /// <summary>
        /// The key defaults to null, so LicenseKey reads null when none is passed.
        /// </summary>
        public SuccessfulPaymentEventArgs(IPaymentInfo paymentInfo, string licenseKey = null)
        {
            PaymentInfo = paymentInfo;
            LicenseKey = licenseKey;
        }

        public IPaymentInfo PaymentInfo { get; }

        public string LicenseKey { get; }
    }
}

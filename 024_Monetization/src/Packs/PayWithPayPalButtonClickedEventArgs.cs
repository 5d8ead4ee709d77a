/*
 * Carries the offer chosen for a PayPal payment to event handlers, read-only.
 */
using System;
using Monetization.Payments;

namespace Monetization.Packs
{
    public class PayWithPayPalButtonClickedEventArgs : EventArgs
    {
        public PayWithPayPalButtonClickedEventArgs(IOffer offer)
        {
            Offer = offer;
        }

        public IOffer Offer { get; }
    }
}

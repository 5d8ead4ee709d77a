/*
 * Event data that carries the source the remove-branding purchase form was opened from.
 */
using System;
using Monetization.Wizards;

namespace Monetization.CustomEventArgs
{
    public class FormSourceEventArgs : EventArgs
    {
        public FormSourceEventArgs( RemoveBrandingPackPurchaseFormSource source )
        {
            FormSource = source;
        }

        public RemoveBrandingPackPurchaseFormSource FormSource { get; }
    }
}

/*
 * Holds a single offer caption for the mega pack button; it is given at construction and can be
 * replaced later through the public setter.
 */
using Monetization.Services.TextProviders;

namespace Monetization.Services.TextProviders
{
    public class MegaPackButtonTextProvider : IMegaPackButtonTextProvider
    {
        public MegaPackButtonTextProvider(string offerText)
        {
            OfferText = offerText;
        }

        public string OfferText { get; set; }
    }
}

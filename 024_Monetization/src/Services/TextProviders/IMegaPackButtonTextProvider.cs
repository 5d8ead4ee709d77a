/*
 * Holds the settable offer text for a mega pack button.
 */
namespace Monetization.Services.TextProviders
{
    public interface IMegaPackButtonTextProvider
    {
        string OfferText { get; set; }
    }
}

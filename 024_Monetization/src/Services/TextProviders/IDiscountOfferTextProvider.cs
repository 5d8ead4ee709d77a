/*
 * Read-only texts for the discount offer: pack name, offer, body and timer.
 */
namespace Monetization.Services.TextProviders
{
    public interface IDiscountOfferTextProvider
    {
        string PackName { get; }
        string PackOffer { get; }
        string OfferText { get; }
        string TimerText { get; }
    }
}

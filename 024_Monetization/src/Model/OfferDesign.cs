/*
 * Enumerates the offer design variants a caller can choose between.
 */
namespace Monetization.Model
{
    public enum OfferDesign
    {
        Default,
        NoSubscriptions,
        TrialMegaPackEverywhere,
    }
}

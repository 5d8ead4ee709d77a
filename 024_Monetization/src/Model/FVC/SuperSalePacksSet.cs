/*
 * Names the three pack bundles that the super-sale model picks between.
 */
namespace Monetization.Model.FVC
{
    public enum SuperSalePacksSet
    {
        GoldBrandingPremium,
        PremiumSubtitles,
        GoldSubtitlesPremium,
    }
}

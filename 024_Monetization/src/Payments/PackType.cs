namespace Monetization.Payments
{
    /// <summary>
    /// The pack an offer sells.
    /// </summary>
    public enum PackType
    {
        AudioToolbox,
        Branding,
        Buy2GetThe3rdInHalfPrice,
        ConversionPremium,
        Custom,
        Dummy,
        Gold,
        KingLevel,
        Mega,
        MegaPack,
        MegaPackEverywhere,
        NoCloudPopUpUpgradeOfferPack,
        Premium,
        PremiumPack,
        RemoveBranding,
        SmartTrialPack,
        Subscription,
        Subtitles,
        SuperSale,
        SuperSpeed,
        ThreePreSale,
        ToolboxForBackgroundPrice,
        TroubleshootBannerPack,
        UnlimitedExplore,
        Web
    }
}

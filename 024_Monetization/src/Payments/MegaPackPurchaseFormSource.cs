namespace Monetization.Payments
{
    /// <summary>
    /// Where the mega pack offer was opened from.
    /// </summary>
    public enum MegaPackPurchaseFormSource
    {
        BannerOffer,
        ChooseFormatStartConvertWithAudioFeature,
        DVDMenuButton,
        DvdConverterButton,
        HelpMenu
    }
}

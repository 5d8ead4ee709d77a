namespace VideoConverter.Models.Packs
{
    /// <summary>
    /// The packs a price entry of CountryPacksPrices is kept for, and the up-sale dialog's packs.
    /// </summary>
    public enum Packs
    {
        Gold,
        RemoveBranding,
        UnblockMp3,
        Subtitles,
        SuperSpeed,
        Web,
        Mega,
        SuperSale
    }
}

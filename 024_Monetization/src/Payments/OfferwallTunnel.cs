namespace Monetization.Payments
{
    /// <summary>
    /// The offer wall variant the offer is shown in.
    /// </summary>
    public enum OfferwallTunnel
    {
        Control,
        Assistant,
        BrowserDownload,
        Dvd,
        InAppUpgrade,
        Mp3,
        OfferWall,
        UpsellPerpetual,
        Url
    }
}

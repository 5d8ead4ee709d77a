namespace Monetization.Payments
{
    /// <summary>
    /// Where the premium pack offer was opened from.
    /// </summary>
    public enum FvdPremiumPackPurchaseFormSource
    {
        Default,
        RemoveBrandingAttentionPopup
    }
}

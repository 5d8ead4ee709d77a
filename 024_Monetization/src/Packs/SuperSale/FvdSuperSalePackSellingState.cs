namespace Monetization.Packs.SuperSale
{
    /// <summary>
    /// States of the Fvd super sale flow, which adds PayPal and a referral link to the card payment
    /// path.
    /// </summary>
    public enum FvdSuperSalePackSellingState
    {
        // Initial state
        Initial,

        // Offer
        Offer,

        OpenPayPalUrl,
        OpenFastSpringUrl,

        OpenReferalUrl,

        // EnterKey stage
        EnterKey,

        // Key entering
        EnterKeyTyping,

        EnterKeyAccept,
        EnterKeyInstalled,

        // Success dialog
        SuccessDialog,

        Completed
    }
}

/*
 * Lists the states of the premium pack selling flow, including a gift router and a discount branch
 * with its own URL and key-entry states.
 */
namespace Monetization.Packs.Downloader
{
    public enum PremiumPackSellingState
    {
        Initial,
        Barrier,
        GiftStateRouter,
        Offer,
        OpenPayPalUrl,
        OpenFastSpringUrl,
        EnterKey,
        EnterKeyTyping,
        DiscountOffer,
        OpenPayPalUrlFromDiscount,
        OpenFastSpringUrlFromDiscount,
        EnterKeyFromDiscount,
        EnterKeyTypingFromDiscount,
        EnterKeyAccept,
        EnterKeyInstalled,
        SuccessDialog,
        Completed,
        GiftShow

    }
}

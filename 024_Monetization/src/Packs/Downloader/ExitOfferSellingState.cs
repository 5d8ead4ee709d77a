/*
 * Lists the screens and steps of the exit offer flow, from Initial to Completed.
 */
namespace Monetization.Packs.Downloader
{
    public enum ExitOfferSellingState
    {
        Initial,
        Offer,
        OpenPayPalUrl,
        OpenFastSpringUrl,
        EnterKey,
        EnterKeyTyping,
        EnterKeyAccept,
        EnterKeyInstalled,
        SuccessDialog,
        Completed
    }
}

/*
 * Names the states an exit offer sale moves through, starting at Initial and passing through the
 * offer, payment URL and key entry stages to SuccessDialog and Completed.
 */
namespace Monetization.Packs.ExitOffer
{
    public enum ExitOfferSellingState
    {
        // Initial state
        Initial,

        // Offer
        Offer,

        OpenPayPalUrl,
        OpenFastSpringUrl,

        // EnterKey stage
        EnterKey,

        EnterReceivedKey,

        // Key entering
        EnterKeyTyping,

        InAppClosing,

        WaitingForKey,

        EnterKeyAccept,
        EnterKeyInstalled,

        // Success dialog
        SuccessDialog,

        Completed
    }
}

/*
 * Triggers passed to IExitOfferSaleStateMachine.Fire to move between ExitOfferSellingState values.
 */
namespace Monetization.Packs.ExitOffer
{
    public enum ExitOfferStateMachineTrigger
    {
        // Offer
        OfferPayPalButtonClicked,
        OfferFastSpringButtonClicked,
        UrlOpened,
        OfferShow,
        OfferAlreadyHaveKeyClicked,
        CloseClicked,

        // EnterKey stage
        EnterKeyTyping,
        EnterKeyGetKey,

        EnterKeyAccept,
        EnterKeyInstalledShow,

        // Success dialog
        SuccessDialogOkClicked,
        SuccessDialogShow,
        CompletedEventFired,

        /// <summary>
        /// Compared with the Downloader triggers, this set adds key retrieval and auto-activation
        /// outcomes and has no barrier or gift triggers.
        /// </summary>
        KeyRetrievedSuccessfully,
        KeyAutoActivationShow,
        SuccessfulPaymentNotDetected,
        KeyRetrievalFailed
    }
}

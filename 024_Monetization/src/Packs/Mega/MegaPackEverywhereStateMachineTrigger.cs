/*
 * Triggers passed to IMegaPackEverywhereStateMachine.Fire. Compared with the exit offer set, it
 * adds WebOfferShow, EnterKeyBuyKey and the survey triggers.
 */
namespace Monetization.Packs.Mega
{
    public enum MegaPackEverywhereStateMachineTrigger
    {
        // Offer
        OfferPayPalButtonClicked,

        OfferFastSpringButtonClicked,
        UrlOpened,
        /// <summary>
        /// These four key retrieval outcomes are the same ones as in ExitOfferStateMachineTrigger.
        /// </summary>
        SuccessfulPaymentNotDetected,
        KeyAutoActivationShow,
        KeyRetrievedSuccessfully,
        KeyRetrievalFailed,

        OfferShow,

        WebOfferShow,

        OfferAlreadyHaveKeyClicked,
        CloseClicked,

        // EnterKey stage
        EnterKeyTyping,

        EnterKeyGetKey,

        EnterKeyBuyKey,

        EnterKeyAccept,
        EnterKeyInstalledShow,

        // Success dialog
        SuccessDialogOkClicked,

        SuccessDialogShow,
        CompletedEventFired,

        // Survey After Offer
        SurveyOkClicked,

        ContinueSurveyHandling
    }
}

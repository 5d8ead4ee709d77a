/*
 * Lists the triggers that can be fired into the exit offer flow, grouped under comments by the
 * screen or step that raises them.
 */
namespace Monetization.Packs.Downloader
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

        // EnterKey
        EnterKeyTyping,
        EnterKeyGetKey,
        EnterKeyAccept,
        EnterKeyInstalledShow,

        // SuccessDialog
        SuccessDialogOkClicked,
        SuccessDialogShow,

        // Completed
        CompletedEventFired,

        // Payment
        PayClicked,
        PaymentProcessSuccessful,
        PaymentProcessFail,
        CardPreCheckFail,
    }
}

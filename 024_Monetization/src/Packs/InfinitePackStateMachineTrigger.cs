/*
 * Lists the triggers of the infinite pack flow, grouped by screen; key changes arrive as one
 * EnterKeyKeyChanged trigger.
 */
namespace Monetization.Packs
{
    public enum InfinitePackStateMachineTrigger
    {
        // Offer
        OfferPayPalButtonClicked,
        OfferFastSpringButtonClicked,
        UrlOpened,
        OfferShow,

        // Barrier
        BarrierShow,

        OfferAlreadyHaveKeyClicked,
        CloseClicked,

        // Enter Key
        EnterKeyKeyChanged,
        EnterKeyGetKey,
        EnterKeyAccept,
        EnterKeyInstalledShow,

        // Success Dialog
        SuccessDialogOkClicked,
        SuccessDialogShow,

        // Completed
        CompletedEventFired
    }
}

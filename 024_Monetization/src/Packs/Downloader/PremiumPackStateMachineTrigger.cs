/*
 * Lists the triggers that a premium pack download flow can fire. They are grouped by dialog stage:
 * offer, key entry, success dialog and gift.
 */
namespace Monetization.Packs.Downloader
{
    public enum PremiumPackStateMachineTrigger
    {
        // Offer
        OfferPayPalButtonClicked,
        OfferFastSpringButtonClicked,
        UrlOpened,
        /// <summary>
        /// Of the trigger sets shown, only this one has barrier and gift triggers.
        /// </summary>
        BarrierShow,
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

        // Gift
        GiftSkip,
        GiftShow,
        GiftWasShown
    }
}

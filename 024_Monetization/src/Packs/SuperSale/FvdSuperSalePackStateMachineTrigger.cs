/*
 * Triggers passed to IFvdSuperSalePackStateMachine.Fire to move the flow between
 * FvdSuperSalePackSellingState values.
 */
namespace Monetization.Packs.SuperSale
{
    public enum FvdSuperSalePackStateMachineTrigger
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

        /// <summary>
        /// Of the trigger sets shown, only this one has a free-key trigger and a referral URL
        /// trigger.
        /// </summary>
        EnterKeyGetFreeKey,

        EnterKeyAccept,
        EnterKeyInstalledShow,

        // Success dialog
        SuccessDialogOkClicked,

        SuccessDialogShow,
        CompletedEventFired,

        // Referral url
        OpenedReferalUrl
    }
}

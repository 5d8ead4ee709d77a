/*
 * Triggers passed to IFvcSuperSalePackStateMachine.Fire. The offer stage has only the FastSpring
 * button, URL opened, already-have-key and close triggers.
 */
namespace Monetization.Packs.SuperSale
{
    public enum FvcSuperSalePackStateMachineTrigger
    {
        // Offer
        OfferFastSpringButtonClicked,

        UrlOpened,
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
    }
}

/*
 * Inputs passed to ExitOfferSaleStateMachine.Fire. The two offer-button triggers carry an offer,
 * and EnterKeyTyping, EnterKeyAccept and EnterKeyInstalledShow carry a key string.
 */
namespace Monetization.Packs.ExitOfferWithFastSpring
{
    public enum ExitOfferStateMachineTrigger
    {
        OfferPayPalButtonClicked,
        OfferFastSpringButtonClicked,
        UrlOpened,
        OfferShow,
        OfferAlreadyHaveKeyClicked,
        CloseClicked,
        EnterKeyTyping,
        EnterKeyGetKey,
        EnterKeyAccept,
        EnterKeyInstalledShow,
        SuccessDialogOkClicked,
        SuccessDialogShow,
        CompletedEventFired
    }
}

/*
 * States of the exit-offer sale flow; ExitOfferSaleStateMachine keeps the current one in
 * CurrentState and starts in Initial by default.
 */
namespace Monetization.Packs.ExitOfferWithFastSpring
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

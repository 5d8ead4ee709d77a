/*
 * States of the Fvc super sale flow. It has no Offer or PayPal state, only a FastSpring URL path
 * into key entry.
 */
namespace Monetization.Packs.SuperSale
{
    public enum FvcSuperSalePackSellingState
    {
        // Initial state
        Initial,

        OpenFastSpringUrl,

        // EnterKey stage
        EnterKey,

        EnterKeyTyping,

        EnterKeyAccept,
        EnterKeyInstalled,

        // Success dialog
        SuccessDialog,

        Completed
    }
}

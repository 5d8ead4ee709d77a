/*
 * Names the offer dialog outcomes and the two already-have-key outcomes.
 */
namespace Monetization.Services
{
    public enum PackSaleMessage
    {
        OfferClosed,

        OfferPayPalClicked,
        OfferFastSpringClicked,
        OfferAlreadyHaveKeyClicked,

        AlreadyHaveKeyGetPack,
        AlreadyHaveKeyOk
    }
}

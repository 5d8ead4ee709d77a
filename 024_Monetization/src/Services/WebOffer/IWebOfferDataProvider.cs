/*
 * Supplies the WebOfferData for a web offer.
 */
namespace Monetization.Services.WebOffer
{
    public interface IWebOfferDataProvider
    {
        WebOfferData Provide();
    }
}

/*
 * Shows the web offer; takes no arguments.
 */
namespace Monetization.Services.WebOffer
{
    public interface IWebOfferService
    {
        void ShowOffer();
    }
}

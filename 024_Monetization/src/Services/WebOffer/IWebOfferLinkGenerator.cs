/*
 * Generates a web offer link as a string.
 */
namespace Monetization.Services.WebOffer
{
    public interface IWebOfferLinkGenerator
    {
        string GenerateLink();
    }
}

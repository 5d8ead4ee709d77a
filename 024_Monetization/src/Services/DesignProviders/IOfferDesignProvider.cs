/*
 * Supplies an OfferDesign from the Monetization.Model namespace.
 */
using Monetization.Model;

namespace Monetization.Services.DesignProviders
{
    public interface IOfferDesignProvider
    {
        OfferDesign GetOfferDesign();
    }
}

/*
 * Returns the fixed OfferDesign.Default value on every call, with no input or state.
 */
using Monetization.Model;

namespace Monetization.Services.DesignProviders
{
    public class DefaultOfferDesignProvider : IOfferDesignProvider
    {
        public OfferDesign GetOfferDesign()
        {
            return OfferDesign.Default;
        }
    }
}

/*
 * Returns the fixed OfferDesign.TrialMegaPackEverywhere value on every call, with no input or
 * state.
 */
using Monetization.Model;

namespace Monetization.Services.DesignProviders
{
    public class MegaPackEverywhereOfferDesignProvider : IOfferDesignProvider
    {
        public OfferDesign GetOfferDesign()
        {
            return OfferDesign.TrialMegaPackEverywhere;
        }
    }
}

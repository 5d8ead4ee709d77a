namespace Monetization.Services.TextProviders.ShoppingCart
{
    /// <summary>
    /// Each property access builds a new, stateless text provider. Repeated reads give separate
    /// instances, and any of them can be used in place of another.
    /// </summary>
    public class ShoppingCartTextProviderFactory
    {
        public ShoppingCartOneWeekTrialTextProvider OneWeekTrial
        {
            get
            {
                return new ShoppingCartOneWeekTrialTextProvider();
            }
        }

        public ShoppingCartAllFeaturesTextProvider AllFeatures
        {
            get
            {
                return new ShoppingCartAllFeaturesTextProvider();
            }
        }
    }
}

/*
 * Chooses which pack bundle a super sale offers from the license state of three packs, and pairs
 * it with a fixed list price and a discount price. The discount price is read once from the price
 * provider at construction. The bundle and the list price are recomputed from the license managers
 * on every read, so they follow license changes without rebuilding the model.
 */
using Monetization.Payments.PriceProvidersInterfaces;
using Analytics;
using Common.Tools.License;

namespace Monetization.Model.FVC
{
    public class SuperSalePacksSetModel
    {
        private readonly ILicenseManager _goldPackLicenseManager;
        private readonly ILicenseManager _subtitlesPackLicenseManager;
        private readonly ILicenseManager _removeBrandingLicenseManager;

        public SuperSalePacksSetModel(
            ILicenseManager goldPackLicenseManager,
            ILicenseManager subtitlesPackLicenseManager,
            ILicenseManager removeBrandingLicenseManager,
            IUnlimitedPriceProvider superSalePriceProvider)
        {
            _goldPackLicenseManager = goldPackLicenseManager;
            _subtitlesPackLicenseManager = subtitlesPackLicenseManager;
            _removeBrandingLicenseManager = removeBrandingLicenseManager;

            // Read only here, so a later change in the provider's price is not seen by this
            // instance.
            DiscountPrice = superSalePriceProvider.GetUnlimitedPrice();
        }

        public int Price
        {
            get
            {
                // Derived from the current bundle: 38 when the bundle is PremiumSubtitles, 57 for
                // either other bundle.
                return SuperSalePacksSet == SuperSalePacksSet.PremiumSubtitles ? 38 : 57;
            }
        }

        public decimal DiscountPrice { get; }

        public SuperSalePacksSet SuperSalePacksSet
        {
            // Checks the cases in order and returns the first match, calling EnsureLicenseIsValid
            // again for each check. Example: valid gold with no valid subtitles gives
            // PremiumSubtitles whatever the branding license says. No valid gold, no valid
            // subtitles and no branding license matches no case and reaches the final return.
            get
            {
                // no Gold && no Subtitles && premium license
                if (!_goldPackLicenseManager.EnsureLicenseIsValid() && 
                    !_subtitlesPackLicenseManager.EnsureLicenseIsValid() && 
                    _removeBrandingLicenseManager.EnsureLicenseIsValid())
                {
                    return SuperSalePacksSet.GoldSubtitlesPremium;
                }

                // no Gold && Subtitles
                if (!_goldPackLicenseManager.EnsureLicenseIsValid() &&
                    _subtitlesPackLicenseManager.EnsureLicenseIsValid())
                {
                    return SuperSalePacksSet.GoldBrandingPremium;
                }

                // Gold && no subtitles
                if (_goldPackLicenseManager.EnsureLicenseIsValid() &&
                    !_subtitlesPackLicenseManager.EnsureLicenseIsValid())
                {
                    return SuperSalePacksSet.PremiumSubtitles;
                }

                // Gold && Subtitles && no Premium
                if (_goldPackLicenseManager.EnsureLicenseIsValid() &&
                    _subtitlesPackLicenseManager.EnsureLicenseIsValid() &&
                    !_removeBrandingLicenseManager.EnsureLicenseIsValid())
                {
                    return SuperSalePacksSet.GoldBrandingPremium;
                }

                // Gold && Subtitles && Premium
                if (_goldPackLicenseManager.EnsureLicenseIsValid() &&
                    _subtitlesPackLicenseManager.EnsureLicenseIsValid() &&
                    _removeBrandingLicenseManager.EnsureLicenseIsValid())
                {
                    return SuperSalePacksSet.GoldSubtitlesPremium;
                }

                return SuperSalePacksSet.GoldSubtitlesPremium;
            }
        }

    }
}

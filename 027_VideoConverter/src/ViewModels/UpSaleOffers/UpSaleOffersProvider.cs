/*
 * Chooses which other packs to suggest after one pack is activated. Three tables keyed by Packs
 * drive the choice: the action that offers each pack, a check of whether each pack's license key
 * is set, and an ordered candidate list for each activated pack. GetOffers drops the candidates
 * whose key is set, keeps the list order, and returns at most three offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoConverter.Models.Packs;
using VideoConverter.Tools.LicenseManagers;

namespace VideoConverter.ViewModels.UpSaleOffers
{
    public class UpSaleOffersProvider : IUpSaleOffersProvider
    {
        /// <summary>
        /// Holds the five packs that can be offered; every candidate in _upsaleMapping is one of
        /// them, so the lookup in GetOffers finds it.
        /// </summary>
        private readonly Dictionary<Models.Packs.Packs, Action> _packOfferActions;

        /// <summary>
        /// A pack counts as installed when its license manager's key is non-empty; the key itself
        /// is not validated here.
        /// </summary>
        private readonly Dictionary<Models.Packs.Packs, Func<bool>> _packInstallationStates;

        /// <summary>
        /// Mega and SuperSale map to empty lists, so they never produce offers. A Packs value
        /// missing from this table makes GetOffers throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Models.Packs.Packs, IEnumerable<Models.Packs.Packs>> _upsaleMapping;

        public UpSaleOffersProvider(Action offerGoldPack, Action offerRemoveBranding, Action offerSubtitles, Action offerSuperSpeed, Action offerWeb, ILicenseManagers licenseManagers)
        {
            _packOfferActions = new Dictionary<Models.Packs.Packs, Action>
            {
                {Models.Packs.Packs.Gold, offerGoldPack},
                {Models.Packs.Packs.RemoveBranding, offerRemoveBranding},
                {Models.Packs.Packs.Subtitles, offerSubtitles},
                {Models.Packs.Packs.SuperSpeed, offerSuperSpeed},
                {Models.Packs.Packs.Web, offerWeb}
            };

            _packInstallationStates = new Dictionary<Models.Packs.Packs, Func<bool>>
            {
                {Models.Packs.Packs.Gold, () => !string.IsNullOrEmpty(licenseManagers.GoldPackLicenseManager.Key)},
                {Models.Packs.Packs.RemoveBranding, () => !string.IsNullOrEmpty(licenseManagers.RemoveBrandingLicenseManager.Key)},
                {Models.Packs.Packs.Subtitles, () => !string.IsNullOrEmpty(licenseManagers.SubtitlePackLicenseManager.Key)},
                {Models.Packs.Packs.SuperSpeed, () => !string.IsNullOrEmpty(licenseManagers.SuperSpeedPackLicenseManager.Key)},
                {Models.Packs.Packs.Web, () => !string.IsNullOrEmpty(licenseManagers.WebPackLicenseManager.Key)}
            };

            _upsaleMapping = new Dictionary<Models.Packs.Packs, IEnumerable<Models.Packs.Packs>>
            {
                {Models.Packs.Packs.Gold, new[] {Models.Packs.Packs.Subtitles, Models.Packs.Packs.SuperSpeed}},
                {Models.Packs.Packs.RemoveBranding, new[] {Models.Packs.Packs.Subtitles, Models.Packs.Packs.SuperSpeed, Models.Packs.Packs.Web}},
                {Models.Packs.Packs.Subtitles, new[] {Models.Packs.Packs.Gold, Models.Packs.Packs.RemoveBranding, Models.Packs.Packs.SuperSpeed, Models.Packs.Packs.Web}},
                {Models.Packs.Packs.SuperSpeed, new[] {Models.Packs.Packs.Gold, Models.Packs.Packs.RemoveBranding, Models.Packs.Packs.Subtitles, Models.Packs.Packs.Web}},
                {Models.Packs.Packs.Web, new[] {Models.Packs.Packs.Gold, Models.Packs.Packs.RemoveBranding, Models.Packs.Packs.Subtitles, Models.Packs.Packs.SuperSpeed}},
                {Models.Packs.Packs.Mega, new Models.Packs.Packs[0]},
                {Models.Packs.Packs.SuperSale, new Models.Packs.Packs[0]}
            };
        }

        public IEnumerable<UpSaleOffer> GetOffers(Models.Packs.Packs current)
        {
            // The query is lazy, so the key checks run again for each candidate tested by All
            // below, and again each time the result is enumerated.
            var installedPacks = _packInstallationStates.Where(x => x.Value());

            // Example: with Subtitles just activated and only the gold key set, the candidates are
            // Gold, RemoveBranding, SuperSpeed and Web. Gold is dropped, and the other three are
            // returned. With no key set, Take(3) cuts Web instead.
            return _upsaleMapping[current]
                .Where(x => installedPacks.All(pack => pack.Key != x))
                .Select(pack => new UpSaleOffer(EnumHelper.GetDisplayName(pack), _packOfferActions[pack]))
                .Take(3);
        }
    }
}

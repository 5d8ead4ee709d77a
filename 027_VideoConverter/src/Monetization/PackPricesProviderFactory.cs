/*
 * Builds one price provider per pack type, and all of them share the injected local price source.
 * Each call creates a new provider whose constructor reads the local prices at that moment.
 * Callers therefore get current prices but trigger a read on every call. The subtitles pack gets
 * the SubtitlesPackPricesProvider subclass.
 */
using Common.Services;
using VideoConverter.Models.DaoLayer;
using VideoConverter.Models.Packs;
using VideoConverter.Services;

namespace VideoConverter.Monetization
{
    public class PackPricesProviderFactory
    {
        private readonly ILocalPackPricesProvider<CountryPacksPrices> _localPackPricesProvider;

        public PackPricesProviderFactory(ILocalPackPricesProvider<CountryPacksPrices> localPackPricesProvider)
        {
            _localPackPricesProvider = localPackPricesProvider;
        }

        public PackTwoPricesProvider GetGoldPackPricesProvider()
        {
            return new PackTwoPricesProvider(Packs.Gold, _localPackPricesProvider);
        }

        public PackTwoPricesProvider GetRemoveBrandingPricesProvider()
        {
            return new PackTwoPricesProvider(Packs.RemoveBranding, _localPackPricesProvider);
        }

        public PackTwoPricesProvider GetToMp3PricesProvider()
        {
            return new PackTwoPricesProvider(Packs.UnblockMp3, _localPackPricesProvider);
        }

        public PackTwoPricesProvider GetSubtitlesPackPricesProvider()
        {
            // This is returned as the base type, so callers treat it like every other pack
            // provider.
            return new SubtitlesPackPricesProvider(Packs.Subtitles, _localPackPricesProvider);
        }

        public PackTwoPricesProvider GetSuperSpeedPricesProvider()
        {
            return new PackTwoPricesProvider(Packs.SuperSpeed, _localPackPricesProvider);
        }

        public PackTwoPricesProvider GetWebPackPricesProvider()
        {
            return new PackTwoPricesProvider(Packs.Web, _localPackPricesProvider);
        }
    }
}

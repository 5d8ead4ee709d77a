/*
 * Price provider for the subtitles pack. It inherits all pricing from PackTwoPricesProvider and
 * passes the pack and price source straight to its base.
 */
using Common.Services;
using Monetization.Payments;
using VideoConverter.Models.DaoLayer;
using VideoConverter.Models.Packs;

namespace VideoConverter.Services
{
    public class SubtitlesPackPricesProvider : PackTwoPricesProvider
    {
        public SubtitlesPackPricesProvider(Packs pack, ILocalPackPricesProvider<CountryPacksPrices> localPackPricesProvider) : base(pack, localPackPricesProvider)
        {
        }
    }
}

using Common.Services;
using VideoConverter.Models.DaoLayer;
using VideoConverter.Tools;

namespace VideoConverter.Services
{
    /// <summary>
    /// The pack price table from the program's fallback prices. DefaultPackPrices holds one price per pack, the unlimited one;
    /// the one-year prices are not in it and stay 0.
    /// </summary>
    public class DefaultPackPricesProvider : ILocalPackPricesProvider<CountryPacksPrices>
    {
        public CountryPacksPrices GetLocalPackPrices()
        {
            return new CountryPacksPrices
            {
                Gold = new PackPrice { Unlimited = DefaultPackPrices.GoldPackForNewUser },
                RemoveBranding = new PackPrice { Unlimited = DefaultPackPrices.RemoveBrandingPack },
                ToMP3 = new PackPrice { Unlimited = DefaultPackPrices.UnblockMp3Pack },
                Subtitles = new PackPrice { Unlimited = DefaultPackPrices.SubtitlesPack },
                SuperSpeed = new PackPrice { Unlimited = DefaultPackPrices.SuperSpeedPack },
                Web = new PackPrice { Unlimited = DefaultPackPrices.WebPack }
            };
        }
    }
}

/*
 * Answers price queries for one pack, selected once in the constructor from the country price set
 * read through the local provider. Later calls only read that stored PackPrice, so prices stay the
 * same for the life of the instance.
 */
using Common.Services;
using Monetization.Payments;
using VideoConverter.Models.DaoLayer;
using VideoConverter.Models.Packs;

namespace VideoConverter.Services
{
    public class PackTwoPricesProvider : IPackTwoPricesProvider, IDiscountPackProvider
    {
        private readonly PackPrice _packPrice;

        public PackTwoPricesProvider(Packs pack, ILocalPackPricesProvider<CountryPacksPrices> localPackPricesProvider)
        {
            var packPrices = localPackPricesProvider.GetLocalPackPrices();

            switch (pack)
            {
                case Packs.Gold:
                    _packPrice = packPrices.Gold;
                    break;
                case Packs.RemoveBranding:
                    _packPrice = packPrices.RemoveBranding;
                    break;
                case Packs.UnblockMp3:
                    _packPrice = packPrices.ToMP3;
                    break;
                case Packs.Subtitles:
                    _packPrice = packPrices.Subtitles;
                    break;
                case Packs.SuperSpeed:
                    _packPrice = packPrices.SuperSpeed;
                    break;
                case Packs.Web:
                    _packPrice = packPrices.Web;
                    break;
                default:
                    // Any Packs value without a case here makes construction fail, so a new pack
                    // needs its own branch.
                    throw new System.NotSupportedException("This pack isn't supported");
            }
        }

        public virtual double GetUnlimitedPrice()
        {
            return _packPrice.Unlimited;
        }

        public virtual double GetOneYearPrice()
        {
            return _packPrice.OneYear;
        }

        public double GetDiscountPrice()
        {
            // Zero means unset: a DiscountPrice of 0 gives 4.99, while 2.99 is returned as is.
            // GetDiscount below falls back to 75 the same way.
            return _packPrice.DiscountPrice != 0 ? _packPrice.DiscountPrice : 4.99;
        }

        public int GetDiscount()
        {
            return _packPrice.Discount != 0 ? _packPrice.Discount : 75;
        }
    }
}

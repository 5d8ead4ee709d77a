
/*
 * Supplies the web pack's offer strings. The offer is the shared discount label, and the format is
 * the LblFoxPack3 string that every shown pack provider returns.
 */
namespace VideoConverter.Tools
{
    public class GiraffeWebPackResourcesProvider : IGiraffePackResourcesProvider
    {
        public string GetResourceForGiraffePackOffer()
        {
            return MiroVia.LblDiscountForThisPack;
        }

        public string GetResourceForGiraffePackDescription()
        {
            return MiroVia.LblDiscountSubtitlesPack;
        }

        public string GetResourceForGiraffePackOfferTextFormat()
        {
            return MiroVia.LblFoxPack3;
        }
    }
}


/*
 * Supplies the super speed pack's offer strings: the shared discount label for the offer, its own
 * description, and the LblFoxPack3 format also used by the gold provider.
 */
namespace VideoConverter.Tools
{
    public class GiraffeSuperSpeedPackResourcesProvider : IGiraffePackResourcesProvider
    {
        public string GetResourceForGiraffePackOffer()
        {
            return MiroVia.LblDiscountForThisPack;
        }

        public string GetResourceForGiraffePackDescription()
        {
            return MiroVia.LblDiscountSuperSpeedPackPack;
        }

        public string GetResourceForGiraffePackOfferTextFormat()
        {
            return MiroVia.LblFoxPack3;
        }
    }
}

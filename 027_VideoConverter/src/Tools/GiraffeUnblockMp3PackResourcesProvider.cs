
/*
 * Supplies the MP3 unblock pack's offer strings: the shared discount label for the offer, its own
 * description, and the LblFoxPack3 format also used by the gold provider.
 */
namespace VideoConverter.Tools
{
    public class GiraffeUnblockMp3PackResourcesProvider : IGiraffePackResourcesProvider
    {
        public string GetResourceForGiraffePackOffer()
        {
            return MiroVia.LblDiscountForThisPack;
        }

        public string GetResourceForGiraffePackDescription()
        {
            return MiroVia.LblDiscountUnblockMp3Pack;
        }

        public string GetResourceForGiraffePackOfferTextFormat()
        {
            return MiroVia.LblFoxPack3;
        }        
    }
}

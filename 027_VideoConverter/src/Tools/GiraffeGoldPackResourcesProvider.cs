
/*
 * Supplies the gold pack's three offer strings, taking the offer and description from the FoxPack
 * labels.
 */
namespace VideoConverter.Tools
{
	public class GiraffeGoldPackResourcesProvider : IGiraffePackResourcesProvider
	{
		public string GetResourceForGiraffePackOffer()
		{
			return MiroVia.LblFoxPack2;
		}

		public string GetResourceForGiraffePackDescription()
		{
			return MiroVia.LblFoxPack1;
		}

		public string GetResourceForGiraffePackOfferTextFormat()
		{
			return MiroVia.LblFoxPack3;
		}
	}
}

namespace VideoConverter
{
    public interface IGiraffePackResourcesProvider
    {
        string GetResourceForGiraffePackOffer();

        string GetResourceForGiraffePackDescription();

        string GetResourceForGiraffePackOfferTextFormat();
    }
}

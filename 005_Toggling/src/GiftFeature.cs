namespace Toggling
{
    public class GiftFeature : CommandLineBasedIncompleteFeature
    {
        public GiftFeature() : base("GiftFeature") { }
    }
}

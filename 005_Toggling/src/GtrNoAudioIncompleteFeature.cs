namespace Toggling
{
    public class GtrNoAudioIncompleteFeature : CommandLineBasedIncompleteFeature
    {
        public GtrNoAudioIncompleteFeature() : base("GtrNoAudioIncompleteFeature") { }
    }
}

namespace Toggling
{
    public class CrashFeature : CommandLineBasedIncompleteFeature
    {
        public CrashFeature() : base("CrashFeature") { }
    }
}

namespace Toggling
{
    public static class IncompleteFeatures
    {
        public static bool IsEnabled<T>() where T : CommandLineBasedIncompleteFeature, new()
        {
            return new T().IsEnabled;
        }
    }
}

namespace Toggling
{
    public static class Configuration
    {
        public static bool IsEnabled<T>() where T : IConfigToggle, new()
        {
            return new T().IsEnabled;
        }
    }
}

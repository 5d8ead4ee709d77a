namespace Toggling
{
    public class FoundlingBuildConfigToggle : IConfigToggle
    {
#if FoundlingBuild
        public bool IsEnabled => true;
#else
        public bool IsEnabled => false;
#endif

        public static bool IsEnabledStatic => Configuration.IsEnabled<FoundlingBuildConfigToggle>();
    }
}

namespace Toggling
{
    public class DownloadEnabledBuildConfigToggle : IConfigToggle
    {
#if DownloadEnabledBuild
        public bool IsEnabled => true;
#else
        public bool IsEnabled => false;
#endif
    }
}

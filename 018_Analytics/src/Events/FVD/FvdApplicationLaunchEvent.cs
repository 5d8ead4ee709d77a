/*
 * Event carrying a short application name and a version string, both fixed at construction and
 * read-only afterward.
 */
namespace Analytics.Events.FVD
{
    public class FvdApplicationLaunchEvent : IEvent
    {
        public FvdApplicationLaunchEvent(string shortAppName, string appVersion)
        {
            AppVersion = appVersion;
            ShortAppName = shortAppName;
        }

        public string AppVersion { get; }
        public string ShortAppName { get; }
    }
}

/*
 * Event recording a pack name, a location and a features string, all fixed at construction and
 * read-only afterward.
 */
namespace Analytics.Events.FVC
{
    public class ClickAlreadyHaveKeyButtonEvent : IEvent
    {
        public ClickAlreadyHaveKeyButtonEvent(string packName, string location, string features)
        {
            PackName = packName;
            Location = location;
            Features = features;
        }

        public string PackName { get; }
        public string Location { get; }
        public string Features { get; }
    }
}

/*
 * Event carrying an id string and a variant string, both fixed at construction and read-only
 * afterward.
 */
namespace Analytics.Events.ProductUpdater
{
    public class PushNotificationShow : IEvent
    {
        public PushNotificationShow(string id, string variant)
        {
            Id = id;
            Variant = variant;
        }
        
        public string Id { get; }
        public string Variant { get; }
    }
}

using Analytics.Common;

namespace Analytics.Events.FVC
{
    public class ItemAddedFailedEvent : IEvent
    {
        public ItemAddedFailedEvent(AddedItemType type, string fileId, string domain, string itemUrl)
        {
            Type = type;
            FileId = fileId;
            Domain = domain;
            ItemUrl = itemUrl;
        }

        public AddedItemType Type { get; }
        public string FileId { get; }
        public string Domain { get; }
        public string ItemUrl { get; }
    }
}

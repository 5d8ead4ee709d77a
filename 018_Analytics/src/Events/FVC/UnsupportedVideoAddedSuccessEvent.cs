using Analytics.Common;

namespace Analytics.Events.FVC
{
    public class UnsupportedVideoAddedSuccessEvent : IEvent
    {
        public UnsupportedVideoAddedSuccessEvent(AddedItemType type, Way source, string fileId)
        {
            Type = type;
            Source = source;
            FileId = fileId;
        }

        public AddedItemType Type { get; }
        public Way Source { get; }
        public string FileId { get; }
    }
}

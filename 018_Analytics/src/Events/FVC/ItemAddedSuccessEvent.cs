using System;
using Analytics.Common;

namespace Analytics.Events.FVC
{
    public class ItemAddedSuccessEvent : IEvent
    {
        public ItemAddedSuccessEvent(AddedItemType type, Way source, string fileId, Uri itemUrl, string format)
        {
            Type = type;
            Source = source;
            FileId = fileId;
            ItemUrl = itemUrl;
            Format = format;
        }

        public AddedItemType Type { get; }
        public Way Source { get; }
        public string FileId { get; }
        public Uri ItemUrl { get; }
        public string Format { get; }
    }
}

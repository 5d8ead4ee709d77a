/*
 * Abstract base for events that carry a custom-watermark flag, fixed at construction and read-only
 * afterward.
 */
namespace Analytics.Events
{
    public abstract class CustomWatermarkTaggedEvent : IEvent
    {
        protected CustomWatermarkTaggedEvent(bool isCustomWatermark)
        {
            IsCustomWatermark = isCustomWatermark;
        }

        public bool IsCustomWatermark { get; }
    }
}

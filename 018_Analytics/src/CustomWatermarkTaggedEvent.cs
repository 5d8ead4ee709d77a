/*
 * Base for events that record whether a custom watermark was in use, fixed at construction.
 */
namespace Analytics
{
    public abstract class CustomWatermarkTaggedEvent : IEvent
    {
        public bool IsCustomWatermark { get; }

        protected CustomWatermarkTaggedEvent(bool isCustomWatermark)
        {
            this.IsCustomWatermark = isCustomWatermark;
        }
    }
}

/*
 * Event describing a failed audio addition. It has no constructor, so every field is set after
 * creation. File size, general format, audio format and codec id are typed object and accept
 * values of any type.
 */
namespace Analytics.Events.FVC
{
    public class AudioAddedFailedEvent : IEvent
    {
        public string FileId
        {
            get; set;
        }
        public string Extension
        {
            get; set;
        }
        public object FileSize
        {
            get; set;
        }
        public object GeneralFormat
        {
            get; set;
        }
        public object AudioFormat
        {
            get; set;
        }

        public object AudioCodecId
        {
            get; set;
        }
        public string Source
        {
            get; set;
        }
    }
}

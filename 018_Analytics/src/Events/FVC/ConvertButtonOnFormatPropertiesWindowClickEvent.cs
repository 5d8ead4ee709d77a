namespace Analytics.Events.FVC
{
    public class ConvertButtonOnFormatPropertiesWindowClickEvent : IEvent
    {
        public ConvertButtonOnFormatPropertiesWindowClickEvent(string format, string presetName)
        {
            Format = format;
            PresetName = presetName;
        }

        public string Format { get; }
        public string PresetName { get; }
    }
}

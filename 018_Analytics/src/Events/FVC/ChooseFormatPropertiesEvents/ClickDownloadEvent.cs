namespace Analytics.Events.FVC.ChooseFormatPropertiesEvents
{
    public class ClickDownloadEvent : IEvent
    {
        public ClickDownloadEvent(string format, string presetName, string maxAvailableQuality = null)
        {
            Format = format;
            PresetName = presetName;
            MaxAvailableQuality = maxAvailableQuality;
        }

        public string Format { get; }
        public string PresetName { get; }
        public string MaxAvailableQuality { get; }
    }
}

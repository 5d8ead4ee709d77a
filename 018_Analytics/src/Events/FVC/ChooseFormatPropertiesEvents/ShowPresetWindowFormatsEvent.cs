namespace Analytics.Events.FVC.ChooseFormatPropertiesEvents
{
    public class ShowPresetWindowFormatsEvent : IEvent
    {
        public ShowPresetWindowFormatsEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}

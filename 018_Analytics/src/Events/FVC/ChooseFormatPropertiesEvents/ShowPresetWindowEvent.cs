namespace Analytics.Events.FVC.ChooseFormatPropertiesEvents
{
    public class ShowPresetWindowEvent : IEvent
    {
        public ShowPresetWindowEvent(string format = null)
        {
            Format = format;
        }

        public string Format { get; }
    }
}

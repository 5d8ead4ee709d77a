namespace Analytics.Events.FVC
{
    public class ShowRemoveBrandingPopupEvent : IEvent
    {
        public ShowRemoveBrandingPopupEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}

namespace Analytics.Events.FVC
{
    public class CloseRemoveBrandingPopupEvent : IEvent
    {
        public CloseRemoveBrandingPopupEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}

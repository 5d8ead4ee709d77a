namespace Analytics.Events.FVC
{
    public class ClickRemoveBrandingOnRemoveBrandingPopupEvent : IEvent
    {
        public ClickRemoveBrandingOnRemoveBrandingPopupEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}

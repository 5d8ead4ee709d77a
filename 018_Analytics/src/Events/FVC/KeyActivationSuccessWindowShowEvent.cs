namespace Analytics.Events.FVC
{
    public class KeyActivationSuccessWindowShowEvent : IEvent
    {
        public KeyActivationSuccessWindowShowEvent(string licenseKey)
        {
            LicenseKey = licenseKey;
        }

        public string LicenseKey { get; }
    }
}

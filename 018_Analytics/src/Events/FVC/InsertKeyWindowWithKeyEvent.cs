namespace Analytics.Events.FVC
{
    public class InsertKeyWindowWithKeyEvent : IEvent
    {
        public InsertKeyWindowWithKeyEvent(string licenseKey)
        {
            LicenseKey = licenseKey;
        }

        public string LicenseKey { get; }
    }
}

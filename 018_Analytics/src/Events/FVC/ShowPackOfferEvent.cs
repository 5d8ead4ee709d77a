namespace Analytics.Events.FVC
{
    public class ShowPackOfferEvent : IEvent
    {
        public ShowPackOfferEvent(string packName, bool isForced, string location, string features)
        {
            PackName = packName;
            IsForced = isForced;
            Location = location;
            Features = features;
        }

        public string PackName { get; }
        public bool IsForced { get; }
        public string Location { get; }
        public string Features { get; }
    }
}

namespace Analytics.Events.FAC
{
    public class InfinitePackShowOfferEvent : IEvent
    {
        public InfinitePackShowOfferEvent(string packName)
        {
            PackName = packName;
        }

        public string PackName { get; }
    }
}

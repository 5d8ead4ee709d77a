/*
 * Event carrying a pack name and a price, with the price kept as a string.
 */
namespace Analytics.Events.FVD.PremiumPack
{
    public class FvdShowDiscountOfferEvent : IEvent
    {
        public FvdShowDiscountOfferEvent(string packName, string price)
        {
            PackName = packName;
            Price = price;
        }

        public string PackName { get; }
        public string Price { get; }
    }
}

namespace Monetization.Payments
{
    /// <summary>
    /// An item sold together with an offer.
    /// </summary>
    public class AdditionalOfferItem
    {
        public AdditionalOfferItem(Products product, decimal price)
        {
            Product = product;
            Price = price;
        }

        public Products Product { get; }
        public decimal Price { get; }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace Monetization.Payments
{
    public class Offer : IOffer
    {
        /// <summary>
        /// The total is the price plus the additional items.
        /// </summary>
        public Offer(decimal priceExVat, Products product, PackType packType, OfferType offerType, Currency currency,
            IEnumerable<AdditionalOfferItem> additionalItems = null, decimal crossedOutPrice = 0, decimal? vat = null,
            decimal discountAmount = 0)
        {
            Price = priceExVat;
            Product = product;
            Pack = packType;
            Type = offerType;
            Currency = currency;
            AdditionalItems = additionalItems?.ToList() ?? new List<AdditionalOfferItem>();
            CrossedOutPrice = crossedOutPrice;
            Vat = vat;
            DiscountAmount = discountAmount;
        }

        public decimal Price { get; }
        public decimal TotalPrice => Price + AdditionalItems.Sum(x => x.Price);
        public decimal CrossedOutPrice { get; }
        public decimal? Vat { get; }
        public decimal DiscountAmount { get; }
        public Products Product { get; }
        public PackType Pack { get; }
        public OfferType Type { get; }
        public Currency Currency { get; }
        public IEnumerable<AdditionalOfferItem> AdditionalItems { get; }
    }
}

using System.Collections.Generic;

namespace Monetization.Payments
{
    /// <summary>
    /// An offer that renews; without a renewal price it renews at its own price.
    /// </summary>
    public class SubscriptionOffer : Offer
    {
        public SubscriptionOffer(decimal priceExVat, Products product, PackType packType, OfferType offerType, Currency currency,
            IEnumerable<AdditionalOfferItem> additionalItems = null, decimal crossedOutPrice = 0, decimal? renewalPrice = null)
            : base(priceExVat, product, packType, offerType, currency, additionalItems, crossedOutPrice)
        {
            RenewalPrice = renewalPrice ?? priceExVat;
        }

        public decimal RenewalPrice { get; }
    }
}

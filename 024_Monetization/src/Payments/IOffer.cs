using System.Collections.Generic;

namespace Monetization.Payments
{
    /// <summary>
    /// What is bought and for how much.
    /// </summary>
    public interface IOffer
    {
        decimal Price { get; }
        decimal TotalPrice { get; }
        decimal CrossedOutPrice { get; }
        decimal DiscountAmount { get; }
        Products Product { get; }
        PackType Pack { get; }
        OfferType Type { get; }
        Currency Currency { get; }
        IEnumerable<AdditionalOfferItem> AdditionalItems { get; }
    }
}

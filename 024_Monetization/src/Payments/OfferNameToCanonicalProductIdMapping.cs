namespace Monetization.Payments
{
    /// <summary>
    /// The product id the checkouts know an offer's product by: the product's name.
    /// </summary>
    public static class OfferNameToCanonicalProductIdMapping
    {
        public static string GetCanonicalProductId(Products product)
        {
            return product.ToString();
        }
    }
}

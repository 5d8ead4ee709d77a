/*
 * Immutable offer value read by the link generators through payment info.
 */
using Common.Models;

namespace Monetization.Purchase
{
    public class Offer : IOffer
    {
        public double Price { get; }
        public Currency Currency { get; }
        public Products Product { get; }

        /// <summary>
        /// Currency defaults to Usd when omitted, and the price is stored as given, without checks.
        /// </summary>
        public Offer(double price, Products product, Currency currency = Currency.Usd)
        {
            Price = price;
            Product = product;
            Currency = currency;
        }
    }
}

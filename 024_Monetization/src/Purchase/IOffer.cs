/*
 * Price, currency and product that a payment link is built for.
 */
using Common.Models;

namespace Monetization.Purchase
{
    public interface IOffer
    {
        double Price { get; }
        Currency Currency { get; }
        Products Product { get; }
    }
}

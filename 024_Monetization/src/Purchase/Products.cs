/*
 * Products that link generators map to ids; Unknown makes them throw.
 */
namespace Monetization.Purchase
{
    public enum Products
    {
        Unknown,
        InfinitePackUnlimited,
        InfinitePackOneYear,
        MegaPackUnlimited,
        MegaPackOneYear
    }
}

namespace Monetization.Payments
{
    public static class CurrencyExtensions
    {
        public static string ToCurrencyCode(this Currency currency)
        {
            return currency == Currency.EUR ? "EUR" : "USD";
        }

        public static string ToCurrencySign(this Currency currency)
        {
            return currency == Currency.EUR ? "€" : "$";
        }
    }
}

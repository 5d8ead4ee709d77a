namespace Common.Services
{
    /// <summary>
    /// The pack prices for the user's country.
    /// </summary>
    public interface ILocalPackPricesProvider<out T>
    {
        T GetLocalPackPrices();
    }
}

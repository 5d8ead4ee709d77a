namespace Common.Tools
{
    /// <summary>
    /// A checkout whose link the program opens in the browser.
    /// </summary>
    public interface IWebPayment
    {
        string GenerateLink();
    }
}

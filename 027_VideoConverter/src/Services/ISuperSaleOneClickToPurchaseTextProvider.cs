namespace VideoConverter.Services
{
    /// <summary>
    /// Texts for the one-click super sale banner; only ButtonText is computed, the rest are fixed
    /// resource strings.
    /// </summary>
    public interface ISuperSaleOneClickToPurchaseTextProvider
    {
        string Header { get; }
        string Subheader { get; }
        string ButtonText { get; }
        string Footer { get; }
    }
}

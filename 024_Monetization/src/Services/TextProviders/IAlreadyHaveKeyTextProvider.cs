namespace Monetization.Services.TextProviders
{
    /// <summary>
    /// Dialog texts; PackName is settable so Title can be formatted with it.
    /// </summary>
    public interface IAlreadyHaveKeyTextProvider : IKeyValidationTextProvider
    {
        string PackName { get; set; }

        // Should contain {0} for pack name
        string Title { get; }
    }
}

namespace ConverterCommon.Models.RemoveBranding
{
    /// <summary>
    /// Whether the remove-branding offer shows on the output forms.
    /// </summary>
    public interface IRemoveBrandingVisibilityProvider
    {
        bool IsNeedToShow { get; }
    }
}

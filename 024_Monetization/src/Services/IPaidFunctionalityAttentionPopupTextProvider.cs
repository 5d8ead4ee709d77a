/*
 * Texts for the paid-functionality popup: header, subheader, and the labels for the with-logo and
 * without-logo buttons.
 */
namespace Monetization.Services
{
    public interface IPaidFunctionalityAttentionPopupTextProvider
    {
        string Header { get; }
        string Subheader { get; }
        string ActionWithLogoButtonText { get; }
        string ActionWithoutLogoButtonText { get; }
    }
}

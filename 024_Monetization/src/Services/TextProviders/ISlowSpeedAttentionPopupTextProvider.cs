/*
 * Texts for the slow-speed popup: header, subheader, and labels for the slow-speed and fast-speed
 * buttons.
 */
namespace Monetization.Services.TextProviders
{
    public interface ISlowSpeedAttentionPopupTextProvider
    {
        string Header { get; }
        string Subheader { get; }
        string ActionWithSlowSpeedButtonText { get; }
        string ActionWithFastSpeedButtonText { get; }
    }
}

/*
 * Supplies the slow speed attention popup's header, its subheader and the captions of its
 * slow-speed and fast-speed buttons. Each property looks its resource up again on every read
 * instead of storing it.
 */
namespace Monetization.Services.TextProviders
{
    public class SlowSpeedAttentionPopupTextProvider : ISlowSpeedAttentionPopupTextProvider
    {
        public string Header => Resources.Monetization.SlowSpeedAttentionPopupHeaderText;
        public string Subheader => Resources.Monetization.SlowSpeedAttentionPopupSubheaderText;
        public string ActionWithSlowSpeedButtonText => Resources.Monetization.SlowSpeedAttentionPopupSlowSpeedButtonText;
        public string ActionWithFastSpeedButtonText => Resources.Monetization.SlowSpeedAttentionPopupFastSpeedButtonText;
    }
}

/*
 * Event whose VariantLogo is the argument with "6_v2_" prefixed, so "a" becomes "6_v2_a".
 */
using Analytics;

namespace Analytics.Events.FVC
{
    public class ExperimentWatermarkOnAppStartEvent : IEvent
    {
        public ExperimentWatermarkOnAppStartEvent(string variantLogo)
        {
            this.VariantLogo = "6_v2_" + variantLogo;
        }

        public string VariantLogo { get; }
    }
}

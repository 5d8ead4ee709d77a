/*
 * Event holding a case name as given; neither sender here maps it, so both return false.
 */
using Analytics;

namespace Analytics.Events.FVC
{
    public class ExperimentWatermarkOnAppFirstStartEvent : IEvent
    {
        public ExperimentWatermarkOnAppFirstStartEvent(string caseName)
        {
            this.CaseName = caseName;
        }

        public string CaseName { get; }
    }
}

/*
 * Fans each event out to a list of collectors in list order, and each collector applies its own
 * mapping and statistics check.
 */
using System.Collections.Generic;

namespace GAnalytics.Common
{
    public class AnalyticCollectorsCompositor : IAnalyticsCollector
    {
        readonly List<AnalyticsCollectorBase> _analyticsCollectorsCollection;

        public AnalyticCollectorsCompositor(List<AnalyticsCollectorBase> analyticsCollectorsCollection)
        {
            this._analyticsCollectorsCollection = analyticsCollectorsCollection;
        }


        public void Send(ApplicationEvents ev)
        {
            // An exception from one collector, such as NotSupportedException for an unmapped
            // event, stops the remaining collectors from being called.
            _analyticsCollectorsCollection.ForEach(s => s.Send(ev));
        }

        public void Send(ApplicationEvents ev, params object[] parameters)
        {
            _analyticsCollectorsCollection.ForEach(s => s.Send(ev, parameters));
        }
    }
}

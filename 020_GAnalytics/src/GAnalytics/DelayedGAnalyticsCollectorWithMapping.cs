/*
 * Queues event records, and on SendAll turns each flagged record into a parameter through the
 * mapping and sends it via the wrapped collector. The queue is then emptied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GAnalytics.Common;
using GAnalytics.Parameters;


namespace GAnalytics.GAnalytics
{
    public class DelayedGAnalyticsCollectorWithMapping : IDelayedGAnalyticsCollectorWithMapping, IWaitableCollector
    {
        private readonly AnalyticsCollectorBase _collector;
        private readonly IDictionary<ApplicationEvents, Func<IParameter>> _mapping;

        readonly IList<IDelayedApplicationEventRecord> _events = new List<IDelayedApplicationEventRecord>();

        public DelayedGAnalyticsCollectorWithMapping(AnalyticsCollectorBase collector, IDictionary<ApplicationEvents, Func<IParameter>> mapping)
        {
            _collector = collector;
            _mapping = mapping;
        }

        public void Add(IDelayedApplicationEventRecord eventRecord)
        {
            // Checking at add time makes an unmapped event fail when it is queued, not later
            // during SendAll.
            if (!_mapping.ContainsKey(eventRecord.Event))
            {
                throw new NotSupportedException();
            }
            _events.Add(eventRecord);
        }

        public void SendAll()
        {
            // Flags are read when SendAll runs, so flags set after Add still count. With three
            // queued records of which one is flagged, one parameter is sent and all three are
            // removed.
            var filteredEvents = _events.Where(ev => ev.NeedToSend);
            foreach (var @event in filteredEvents)
            {
                _collector.Send(_mapping[@event.Event]());
            }
            _events.Clear();
        }

        public void WaitWorkCompleted()
        {
            SendAll();            
        }
    }
}

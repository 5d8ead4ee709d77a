using System;
using System.Collections.Generic;
using System.Linq;
using GAnalytics;
using GAnalytics.Common;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;

namespace VideoConverter.Services
{
    /// <summary>
    /// A collector for one product area: each application event goes to the area's tracking id as an event hit in the
    /// area's category, named after the event, its parameters as the label.
    /// </summary>
    public class AnalyticsCollectorProvider : IAnalyticsCollectorProvider
    {
        private readonly string _trackingId;
        private readonly string _clientId;
        private readonly string _category;
        private readonly Func<bool> _statisticsAllowedFunc;

        public AnalyticsCollectorProvider(string trackingId, string clientId, string category, Func<bool> statisticsAllowedFunc)
        {
            _trackingId = trackingId;
            _clientId = clientId;
            _category = category;
            _statisticsAllowedFunc = statisticsAllowedFunc;
        }

        public AnalyticsCollectorBase GetInstance()
        {
            var events = Enum.GetValues(typeof(ApplicationEvents)).Cast<ApplicationEvents>().Distinct().ToList();
            var mapping = events.ToDictionary(ev => ev, ev => (Func<IParameter>)(() => new EventHit(_category, ev.ToString())));
            var mappingWithParams = events.ToDictionary(ev => ev, ev => (AnalyticsCollectorBase.ParamsFunc)(parameters =>
                new EventHit(_category, ev.ToString(), string.Join(" ", parameters))));
            return new GAnalyticsCollector(_trackingId, _clientId, _statisticsAllowedFunc, mapping, mappingWithParams);
        }
    }
}

/*
 * Sends named event hits under one fixed category chosen at construction. Each instance builds its
 * own GAnalyticsCollector, WorkingQueue and GAnalyticsAsyncCollector wrapper. Both send methods
 * wrap the event name, and optionally a label, in an EventHit passed to that wrapper.
 */
using System;
using System.Collections.Generic;
using GAnalytics.Common;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;

namespace GAnalytics.GAnalytics
{
    public class GAnalyticsCategorizedCollector : IGAnalyticsCategorizedCollector
    {
        private readonly GAnalyticsAsyncCollector _googleAnalyticsAsyncCollector;
        private readonly string _eventsCategory;

        public GAnalyticsCategorizedCollector(
            string trackingId,
            string eventsCategory,
            Func<bool> statisticsAllowedFunc,
            Dictionary<ApplicationEvents, Func<IParameter>> mapping,
            Dictionary<ApplicationEvents, AnalyticsCollectorBase.ParamsFunc> mapingWithParams)
        {
            WorkingQueue workingQueue = new WorkingQueue();
            // A new random GUID string is generated per instance, so two instances built with the
            // same tracking id still pass different values here.
            var collector = new GAnalyticsCollector(trackingId, Guid.NewGuid().ToString(), statisticsAllowedFunc, mapping, mapingWithParams);
            // The same statistics check is handed to both the inner collector and the wrapper.
            _googleAnalyticsAsyncCollector = new GAnalyticsAsyncCollector(collector, workingQueue, statisticsAllowedFunc);
            _eventsCategory = eventsCategory;
        }

        public void SendEventHit(string eventName)
        {
            var eventHit = new EventHit(_eventsCategory, eventName);
            _googleAnalyticsAsyncCollector.Send(eventHit);
        }

        public void SendEventHitWithLabel(string eventName, string label)
        {
            var eventHit = new EventHit(_eventsCategory, eventName, label);
            _googleAnalyticsAsyncCollector.Send(eventHit);
        }
    }
}

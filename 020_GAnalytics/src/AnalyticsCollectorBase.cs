/*
 * Turns application events into parameter objects and sends them, gated by a statistics-allowed
 * check that is evaluated on each send. An event is looked up in one of two tables, and the
 * matching factory builds a fresh IParameter. The result goes through Send(IParameter), which
 * calls the subclass's SendInternal and then the optional logger.
 */
using System;
using System.Collections.Generic;
using GAnalytics.Common;
using GAnalytics.GAnalytics;
using GAnalytics.Logging;
using GAnalytics.Parameters;

namespace GAnalytics
{
    public abstract class AnalyticsCollectorBase : IAnalyticsCollector, IGAnalyticsCollector
    {
        private readonly IAnalyticsEventLogger _analyticsEventLogger;
        private readonly Func<bool> _statisticsAllowedFunc;

        /// <summary>
        /// Receives the caller's params array unchanged, so the factory decides how to read its
        /// items.
        /// </summary>
        public delegate IParameter ParamsFunc(params object[] parameters);
        /// <summary>
        /// Both tables are null after the one-argument constructor; a subclass must assign them
        /// before the mapped Send overloads are used.
        /// </summary>
        protected IDictionary<ApplicationEvents, Func<IParameter>> Mapping { get; set; }
        protected IDictionary<ApplicationEvents, ParamsFunc> MappingWithParams { get; set; }

        protected AnalyticsCollectorBase(Func<bool> statisticsAllowedFunc) : this(statisticsAllowedFunc, null, null)
        {
        }

        protected AnalyticsCollectorBase(Func<bool> statisticsAllowedFunc, IDictionary<ApplicationEvents, Func<IParameter>> mapping,
            IDictionary<ApplicationEvents, ParamsFunc> mappingWithParams) : this(statisticsAllowedFunc, mapping, mappingWithParams, null)
        {
            
        }

        protected AnalyticsCollectorBase(Func<bool> statisticsAllowedFunc, IDictionary<ApplicationEvents, Func<IParameter>> mapping, 
                                         IDictionary<ApplicationEvents, ParamsFunc> mappingWithParams, IAnalyticsEventLogger analyticsEventLogger)
        {
            this.Mapping = mapping;
            this.MappingWithParams = mappingWithParams;
            _statisticsAllowedFunc = statisticsAllowedFunc;
            _analyticsEventLogger = analyticsEventLogger;
        }

        protected abstract void SendInternal(IParameter parameter);

        /// <summary>
        /// Nothing is sent or logged when the check returns false; logging happens only after
        /// SendInternal returns.
        /// </summary>
        [Obsolete("Use Send(ApplicationEvents ev) instead")]
        public void Send(IParameter parameter)
        {
            if (_statisticsAllowedFunc()) {
                SendInternal(parameter);
                _analyticsEventLogger?.Log(this,parameter);
            }            
        }

        public virtual void Send(ApplicationEvents ev)
        {
            if (!Mapping.ContainsKey(ev))
            {
                throw new NotSupportedException();
            }
            // The factory runs before the statistics check, so it is invoked even when sending is
            // disallowed.
            IParameter param = Mapping[ev]();
            Send(param);
        }

        public virtual void Send(ApplicationEvents ev, params object[] parameters)
        {
            if (!MappingWithParams.ContainsKey(ev))
            {
                throw new NotSupportedException();
            }
            IParameter param = MappingWithParams[ev](parameters);
            Send(param);
        }
    }
}

/*
 * Base for analytics senders that passes a parameter to the subclass's SendInternal only when a
 * permission callback, asked on each Send call, returns true.
 */
using System;
using GAnalytics.Parameters;

namespace GAnalytics.GAnalytics
{
    public abstract class AnalyticsCollectorBase
    {
        private readonly Func<bool> _statisticsAllowedFunc;

        protected AnalyticsCollectorBase(Func<bool> statisticsAllowedFunc)
        {
            _statisticsAllowedFunc = statisticsAllowedFunc;
        }

        protected abstract void SendInternal(IParameter parameter);

        public void Send(IParameter parameter)
        {
            // The callback runs on every call, so a change in its answer applies to the next Send.
            if (_statisticsAllowedFunc.Invoke())
            {
                SendInternal(parameter);
            }
        }
    }
}

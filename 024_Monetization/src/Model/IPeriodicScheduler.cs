/*
 * Contract for running an action repeatedly at a fixed interval until stopped.
 */
using System;

namespace Monetization.Model
{
    public interface IPeriodicScheduler
    {
        void Start(TimeSpan interval, Action action);

        void Stop();
    }
}

/*
 * Event carrying a determination status string and a timer's elapsed TimeSpan, both fixed at
 * construction and read-only.
 */
using System;

namespace Analytics.Events.FVD
{
    public class RemoteExperimentDeterminationEvent : IEvent
    {
        public RemoteExperimentDeterminationEvent(string determinationStatus, TimeSpan timerElapsed)
        {
            DeterminationStatus = determinationStatus;
            TimerElapsed = timerElapsed;
        }

        public string DeterminationStatus { get; }
        public TimeSpan TimerElapsed { get; }
    }
}

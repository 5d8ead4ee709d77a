using System;

namespace Analytics.Events.FVC
{
    public class PayabilityRateDeterminationEvent : IEvent
    {
        public PayabilityRateDeterminationEvent(string status, TimeSpan elapsed)
        {
            Status = status;
            Elapsed = elapsed;
        }

        public string Status { get; }
        public TimeSpan Elapsed { get; }
    }
}

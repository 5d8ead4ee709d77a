using System;

namespace Analytics.Events.FVC
{
    public class FvcStartSessionEvent : IEvent
    {
        public FvcStartSessionEvent(object parameters)
        {
            Parameters = parameters;
            CreationDateTime = DateTime.Now;
        }

        public DateTime CreationDateTime { get; }

        public object Parameters { get; }
    }
}

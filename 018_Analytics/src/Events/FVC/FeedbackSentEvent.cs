/*
 * Event carrying an integer rate, stored without any range check.
 */
namespace Analytics.Events.FVC
{
    public class FeedbackSentEvent : IEvent
    {
        public FeedbackSentEvent(int rate)
        {
            this.Rate = rate;
        }

        public int Rate { get; }
    }
}

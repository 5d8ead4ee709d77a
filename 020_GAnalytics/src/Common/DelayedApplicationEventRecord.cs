/*
 * Pairs an event with a send flag. The flag defaults to false and stays writable, so a record can
 * be queued first and marked for sending later.
 */
namespace GAnalytics.Common
{
    public class DelayedApplicationEventRecord : IDelayedApplicationEventRecord
    {
        public DelayedApplicationEventRecord(ApplicationEvents ev, bool needToSend = false)
        {
            Event = ev;
            NeedToSend = needToSend;
        }

        public ApplicationEvents Event { get; private set; }

        public bool NeedToSend { get; set; }
    }
}

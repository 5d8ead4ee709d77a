/*
 * Data-free event, and the only one both senders map: to "open_fvc" and "Open FVC".
 */
namespace Analytics.Events.FVC
{
    public class FvcOpenedEvent : IEvent
    {
        public FvcOpenedEvent()
        {
        }
    }
}

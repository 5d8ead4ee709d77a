/*
 * Event carrying the App value passed at construction, read-only afterward; it holds no other
 * data.
 */
using Common.Tools;

namespace Analytics.Events.KingLevel
{
    public class ExitOfferPaddleUnlimitedClickEvent : IEvent
    {
        public ExitOfferPaddleUnlimitedClickEvent(App application)
        {
            Application = application;
        }

        public App Application { get; }
    }
}

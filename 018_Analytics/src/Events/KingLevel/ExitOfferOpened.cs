/*
 * Event carrying the App value passed at construction, exposed read-only.
 */
using Common.Tools;

namespace Analytics.Events.KingLevel
{
    public class ExitOfferOpened : IEvent
    {
        public ExitOfferOpened(App application)
        {
            Application = application;
        }

        public App Application { get; }
    }
}

/*
 * Creates exit-offer events, each built from the single App passed to the constructor, so one
 * factory instance gives all its events the same application.
 */
using Analytics.Events.KingLevel;

namespace Analytics
{
    public class ExitOfferEventsFactory : IExitOfferEventsFactory
    {
        /// <summary>
        /// Shared by every event created here; stored as given, with no null check.
        /// </summary>
        private readonly App _app;

        public ExitOfferOpened CreateKingLevelOpenedEvent()
        {
            return new ExitOfferOpened(_app);
        }

        public ExitOfferClosed CreateKingLevelClosedEvent()
        {
            return new ExitOfferClosed(_app);
        }

        /// <summary>
        /// Each method returns a new instance per call, and nothing is cached.
        /// </summary>
        public ExitOfferFastSpringUnlimitedClickEvent CreateKingLevelFastSpringUnlimitedClickEvent()
        {
            return new ExitOfferFastSpringUnlimitedClickEvent(_app);
        }

        public ExitOfferPayPalUnlimitedClickEvent CreateKingLevelPayPalUnlimitedClickEvent()
        {
            return new ExitOfferPayPalUnlimitedClickEvent(_app);
        }

        public ExitOfferPaddleUnlimitedClickEvent CreateKingLevelPaddleUnlimitedClickEvent()
        {
            return new ExitOfferPaddleUnlimitedClickEvent(_app);
        }

        public ExitOfferEventsFactory(App app)
        {
            _app = app;
        }
    }
}

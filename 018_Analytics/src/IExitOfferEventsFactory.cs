using Analytics.Events.KingLevel;

namespace Analytics
{
    public interface IExitOfferEventsFactory
    {
        ExitOfferOpened CreateKingLevelOpenedEvent();
        ExitOfferClosed CreateKingLevelClosedEvent();
        ExitOfferFastSpringUnlimitedClickEvent CreateKingLevelFastSpringUnlimitedClickEvent();
        ExitOfferPayPalUnlimitedClickEvent CreateKingLevelPayPalUnlimitedClickEvent();
        ExitOfferPaddleUnlimitedClickEvent CreateKingLevelPaddleUnlimitedClickEvent();
    }
}

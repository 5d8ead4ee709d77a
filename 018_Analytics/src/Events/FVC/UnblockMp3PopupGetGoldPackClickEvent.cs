namespace Analytics.Events.FVC
{
    public class UnblockMp3PopupGetGoldPackClickEvent : IEvent
    {
    }
}

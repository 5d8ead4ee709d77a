namespace Analytics.Events.FVC
{
    public class UnblockMp3PopupCloseEvent : IEvent
    {
    }
}

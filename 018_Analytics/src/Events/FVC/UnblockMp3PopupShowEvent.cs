namespace Analytics.Events.FVC
{
    public class UnblockMp3PopupShowEvent : IEvent
    {
    }
}

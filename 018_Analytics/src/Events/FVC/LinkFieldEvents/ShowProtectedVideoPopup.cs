namespace Analytics.Events.FVC.LinkFieldEvents
{
    public class ShowProtectedVideoPopup : IEvent
    {
    }
}

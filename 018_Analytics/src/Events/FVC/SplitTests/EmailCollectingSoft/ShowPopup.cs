namespace Analytics.Events.FVC.SplitTests.EmailCollectingSoft
{
    public class ShowPopup : IEvent
    {
    }
}

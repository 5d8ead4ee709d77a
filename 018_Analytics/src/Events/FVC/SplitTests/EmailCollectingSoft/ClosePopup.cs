namespace Analytics.Events.FVC.SplitTests.EmailCollectingSoft
{
    public class ClosePopup : IEvent
    {
    }
}

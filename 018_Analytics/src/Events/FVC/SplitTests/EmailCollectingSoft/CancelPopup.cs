namespace Analytics.Events.FVC.SplitTests.EmailCollectingSoft
{
    public class CancelPopup : IEvent
    {
    }
}

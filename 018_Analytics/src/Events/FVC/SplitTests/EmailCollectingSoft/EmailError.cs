namespace Analytics.Events.FVC.SplitTests.EmailCollectingSoft
{
    public class EmailError : IEvent
    {
    }
}

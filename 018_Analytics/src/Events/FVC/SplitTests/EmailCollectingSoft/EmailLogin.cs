namespace Analytics.Events.FVC.SplitTests.EmailCollectingSoft
{
    public class EmailLogin : IEvent
    {
    }
}

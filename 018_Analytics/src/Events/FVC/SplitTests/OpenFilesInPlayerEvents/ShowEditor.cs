namespace Analytics.Events.FVC.SplitTests.OpenFilesInPlayerEvents
{
    public class ShowEditor : IEvent
    {
    }
}

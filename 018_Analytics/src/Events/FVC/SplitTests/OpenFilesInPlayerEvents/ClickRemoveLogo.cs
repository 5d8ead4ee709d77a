namespace Analytics.Events.FVC.SplitTests.OpenFilesInPlayerEvents
{
    public class ClickRemoveLogo : IEvent
    {
    }
}

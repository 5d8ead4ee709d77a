namespace Analytics.Events.FVC.SplitTests.PlayerAfterConversionEvents
{
    public class ShowInFolderButtonClickedEvent : IEvent
    {
    }
}

namespace Analytics.Events.FVC.SplitTests.PlayerAfterConversionEvents
{
    public class PlayVideoButtonClicked : IEvent
    {
    }
}

namespace Analytics.Events.FVC.FileCountSurveyWindowEvents
{
    public class ShowEvent : IEvent
    {
    }
}

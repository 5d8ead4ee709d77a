namespace Analytics.Events.FVC.FileCountSurveyWindowEvents
{
    public class CloseEvent : IEvent
    {
    }
}

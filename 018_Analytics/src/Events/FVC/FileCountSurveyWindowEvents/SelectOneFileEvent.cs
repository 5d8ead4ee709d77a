namespace Analytics.Events.FVC.FileCountSurveyWindowEvents
{
    public class SelectOneFileEvent : IEvent
    {
    }
}

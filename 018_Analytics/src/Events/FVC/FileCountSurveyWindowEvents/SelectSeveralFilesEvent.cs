namespace Analytics.Events.FVC.FileCountSurveyWindowEvents
{
    public class SelectSeveralFilesEvent : IEvent
    {
    }
}

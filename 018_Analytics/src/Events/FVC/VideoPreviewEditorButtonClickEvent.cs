namespace Analytics.Events.FVC
{
    public class VideoPreviewEditorButtonClickEvent : IEvent
    {
    }
}

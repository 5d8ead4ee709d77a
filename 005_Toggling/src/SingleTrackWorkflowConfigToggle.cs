namespace Toggling
{
    public class SingleTrackWorkflowConfigToggle : IConfigToggle
    {
#if SingleTrackWorkflow
        public bool IsEnabled => true;
#else
        public bool IsEnabled => false;
#endif
    }
}

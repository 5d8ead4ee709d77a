namespace Analytics.Events.Common
{
    public static class YoutubeLoginFlowEvents
    {
        public class EmptyVideoLinkAfterLogin : IEvent
        {
        }
    }
}

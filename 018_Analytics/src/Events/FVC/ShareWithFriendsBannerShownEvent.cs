namespace Analytics.Events.FVC
{
    public class ShareWithFriendsBannerShownEvent : IEvent
    {
    }
}

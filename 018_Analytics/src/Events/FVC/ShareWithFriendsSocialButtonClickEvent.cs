namespace Analytics.Events.FVC
{
    public class ShareWithFriendsSocialButtonClickEvent : IEvent
    {
        public ShareWithFriendsSocialButtonClickEvent(string socialNetwork)
        {
            SocialNetwork = socialNetwork;
        }

        public string SocialNetwork { get; }
    }
}

namespace Analytics.Events.FVC.SplitTests.EmailCollectingSoft
{
    public class FacebookLogin : IEvent
    {
        public FacebookLogin(bool emailCollected)
        {
            EmailCollected = emailCollected;
        }

        public bool EmailCollected { get; }
    }
}

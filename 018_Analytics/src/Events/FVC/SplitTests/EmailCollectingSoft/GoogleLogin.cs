namespace Analytics.Events.FVC.SplitTests.EmailCollectingSoft
{
    public class GoogleLogin : IEvent
    {
        public GoogleLogin(bool emailCollected)
        {
            EmailCollected = emailCollected;
        }

        public bool EmailCollected { get; }
    }
}

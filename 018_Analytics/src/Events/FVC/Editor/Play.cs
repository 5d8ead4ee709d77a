namespace Analytics.Events.FVC.Editor
{
    public class Play : UniqueKeyEventBase
    {
        public Play(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

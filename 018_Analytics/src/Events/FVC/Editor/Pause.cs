namespace Analytics.Events.FVC.Editor
{
    public class Pause : UniqueKeyEventBase
    {
        public Pause(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

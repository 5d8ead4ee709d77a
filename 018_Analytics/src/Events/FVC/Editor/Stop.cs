namespace Analytics.Events.FVC.Editor
{
    public class Stop : UniqueKeyEventBase
    {
        public Stop(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

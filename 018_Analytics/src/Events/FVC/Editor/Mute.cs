namespace Analytics.Events.FVC.Editor
{
    public class Mute : UniqueKeyEventBase
    {
        public Mute(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

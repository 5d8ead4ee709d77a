namespace Analytics.Events.FVC.Editor
{
    public class FlipVerCommand : UniqueKeyEventBase
    {
        public FlipVerCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

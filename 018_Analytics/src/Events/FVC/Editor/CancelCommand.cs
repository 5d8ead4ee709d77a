namespace Analytics.Events.FVC.Editor
{
    public class CancelCommand : UniqueKeyEventBase
    {
        public CancelCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

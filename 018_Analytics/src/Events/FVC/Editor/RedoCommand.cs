namespace Analytics.Events.FVC.Editor
{
    public class RedoCommand : UniqueKeyEventBase
    {
        public RedoCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

namespace Analytics.Events.FVC.Editor
{
    public class UndoCommand : UniqueKeyEventBase
    {
        public UndoCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

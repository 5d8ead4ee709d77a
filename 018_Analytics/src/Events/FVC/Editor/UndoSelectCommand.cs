namespace Analytics.Events.FVC.Editor
{
    public class UndoSelectCommand : UniqueKeyEventBase
    {
        public UndoSelectCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

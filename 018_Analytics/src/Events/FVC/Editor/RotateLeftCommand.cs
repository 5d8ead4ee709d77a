namespace Analytics.Events.FVC.Editor
{
    public class RotateLeftCommand : UniqueKeyEventBase
    {
        public RotateLeftCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

namespace Analytics.Events.FVC.Editor
{
    public class RotateRightCommand : UniqueKeyEventBase
    {
        public RotateRightCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

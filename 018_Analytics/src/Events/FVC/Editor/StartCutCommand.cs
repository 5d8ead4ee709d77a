namespace Analytics.Events.FVC.Editor
{
    public class StartCutCommand : UniqueKeyEventBase
    {
        public StartCutCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

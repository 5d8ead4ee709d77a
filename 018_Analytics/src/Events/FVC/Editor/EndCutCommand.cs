namespace Analytics.Events.FVC.Editor
{
    public class EndCutCommand : UniqueKeyEventBase
    {
        public EndCutCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

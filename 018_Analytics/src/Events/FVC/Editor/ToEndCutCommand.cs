namespace Analytics.Events.FVC.Editor
{
    public class ToEndCutCommand : UniqueKeyEventBase
    {
        public ToEndCutCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

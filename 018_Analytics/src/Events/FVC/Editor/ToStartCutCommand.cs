namespace Analytics.Events.FVC.Editor
{
    public class ToStartCutCommand : UniqueKeyEventBase
    {
        public ToStartCutCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

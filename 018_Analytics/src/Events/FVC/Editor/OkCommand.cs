namespace Analytics.Events.FVC.Editor
{
    public class OkCommand : UniqueKeyEventBase
    {
        public OkCommand(string uniqueKey, string action) : base(uniqueKey)
        {
            Action = action;
        }

        public string Action { get; }
    }
}

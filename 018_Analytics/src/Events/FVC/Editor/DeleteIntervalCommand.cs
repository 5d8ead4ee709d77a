namespace Analytics.Events.FVC.Editor
{
    public class DeleteIntervalCommand : UniqueKeyEventBase
    {
        public DeleteIntervalCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

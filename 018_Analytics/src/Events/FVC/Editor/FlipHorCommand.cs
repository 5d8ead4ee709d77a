namespace Analytics.Events.FVC.Editor
{
    public class FlipHorCommand : UniqueKeyEventBase
    {
        public FlipHorCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

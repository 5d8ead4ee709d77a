namespace Analytics.Events.FVC.Editor
{
    public class StepEnd : UniqueKeyEventBase
    {
        public StepEnd(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

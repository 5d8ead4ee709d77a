namespace Analytics.Events.FVC.Editor
{
    public class StepBegin : UniqueKeyEventBase
    {
        public StepBegin(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

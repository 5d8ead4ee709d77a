namespace Analytics.Events.FVC.Editor
{
    public class CloseWindow : UniqueKeyEventBase
    {
        public CloseWindow(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

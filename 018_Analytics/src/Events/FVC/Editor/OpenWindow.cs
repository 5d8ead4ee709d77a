namespace Analytics.Events.FVC.Editor
{
    public class OpenWindow : UniqueKeyEventBase
    {
        public OpenWindow(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

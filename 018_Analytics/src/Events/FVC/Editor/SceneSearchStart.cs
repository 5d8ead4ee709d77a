namespace Analytics.Events.FVC.Editor
{
    public class SceneSearchStart : UniqueKeyEventBase
    {
        public SceneSearchStart(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

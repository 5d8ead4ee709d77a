namespace Analytics.Events.FVC.Editor
{
    public class SceneSearchStop : UniqueKeyEventBase
    {
        public SceneSearchStop(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

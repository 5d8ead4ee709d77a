namespace Analytics.Events.FVC.Editor
{
    public class SubtitlesPackComingSoonCommand : UniqueKeyEventBase
    {
        public SubtitlesPackComingSoonCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

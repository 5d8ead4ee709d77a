namespace Analytics.Events.FVC.Editor
{
    public class SetPlaybackPositionCommand : UniqueKeyEventBase
    {
        public SetPlaybackPositionCommand(string uniqueKey) : base(uniqueKey)
        {
        }
    }
}

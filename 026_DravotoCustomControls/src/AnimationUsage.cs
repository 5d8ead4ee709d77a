namespace Dravoto.CustomControls
{
    /// <summary>
    /// Moment a window animation is played at.
    /// </summary>
    public enum AnimationUsage
    {
        ShowWindow,
        HideWindow
    }
}

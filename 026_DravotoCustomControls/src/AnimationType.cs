namespace Dravoto.CustomControls
{
    /// <summary>
    /// Kind of storyboard a window plays when it is shown or hidden.
    /// </summary>
    public enum AnimationType
    {
        None,
        OpacityOnly,
        OpacityResize
    }
}

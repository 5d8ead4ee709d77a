namespace Common.Interfaces
{
    public enum ThreadDispatcherPriority
    {
        Background,
        Normal,
        Render
    }
}

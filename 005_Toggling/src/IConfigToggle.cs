namespace Toggling
{
    /// <summary>
    /// A build switch: fixed when the Toggling assembly is compiled (see ConfigToggles in Toggling.csproj).
    /// </summary>
    public interface IConfigToggle
    {
        bool IsEnabled { get; }
    }
}

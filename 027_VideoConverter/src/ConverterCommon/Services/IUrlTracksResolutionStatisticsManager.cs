namespace ConverterCommon.Services
{
    /// <summary>
    /// Statistics of the resolutions chosen for URL tracks; the settings dialogs take it (no member is called in the tree).
    /// </summary>
    public interface IUrlTracksResolutionStatisticsManager
    {
    }
}

// Stand-in for the engine's ValviNia COM library: the speed test modes.
namespace ValviNia
{
    /// <summary>
    /// Explicit numeric values are set, so existing codes keep their meaning if members are
    /// reordered or added.
    /// </summary>
    public enum FM_SPEEDTEST_MODE
    {
        FM_SPEED_AUTO       = 0,
        FM_SPEED_GET_STAT   = 1,
        FM_SPEED_UPDATE     = 2
    }
}

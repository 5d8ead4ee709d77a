// Stand-in for the engine's FMCoreLib COM library: its enumerations, as the program names them.
namespace FMCoreLib
{
    public enum FMCoreGeneralError
    {
        FM_OK = 0,
        FM_FAIL = 1
    }

    public enum FMCoreGeneralLogical
    {
        FM_FALSE = 0,
        FM_TRUE = 1
    }

    public enum FMCoreMediaDataFlags
    {
        SAMPLE_SYNC = 1
    }
}

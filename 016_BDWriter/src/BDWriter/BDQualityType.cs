/*
 * Quality grades valued 0 to 3, plus BD_UNKNOWN at 100, with alias names mapped onto them.
 */
namespace BDWriter
{
    public enum BDQualityType
    {
        BD_GREEN,

        BD_YELLOW,

        BD_RED,

        BD_BLACK,

        BD_UNKNOWN = 100,

        Good = BD_GREEN,
        Econom = BD_YELLOW,
        Worse = BD_YELLOW,
        Bad = BD_RED,
        TooSmall = BD_BLACK,
        NoQuality = BD_BLACK,
        Auto = BD_UNKNOWN
    }
}

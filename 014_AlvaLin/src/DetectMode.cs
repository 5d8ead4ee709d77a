/*
 * Detection modes passed as the level argument to IDetector.Open.
 */
namespace AlvaLin
{
    public enum DetectMode
    {
        NORMAL,
        FFMPEG,
        AUTO,
        DONTUSE,
        MEDIANFOLIB
    }
}

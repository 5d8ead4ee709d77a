/*
 * Track kinds as distinct bits 4 to 7, combinable into masks.
 */
namespace AlvaLin
{
    public enum FM_TrackType
    {
        FM_TRACK_VIDEO = 1 << 4,
        FM_TRACK_AUDIO = 1 << 5,
        FM_TRACK_SUBTITLE = 1 << 6,
        FM_TRACK_OTHER = 1 << 7,
        /// <summary>
        /// Equals 16 + 128 = 144.
        /// </summary>
        FM_TRACK_MAX_NUMBER = FM_TRACK_VIDEO + FM_TRACK_OTHER,
        FM_TRACK_ALL = 1 << 4 | 1 << 5 | 1 << 6 | 1 << 7
    }
}

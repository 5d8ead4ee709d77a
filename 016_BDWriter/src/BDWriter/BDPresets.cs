/*
 * Output resolution presets indexed by BDItem.m_i_resIndex, from smallest (0) to largest, with
 * bitrates in kbit/s and the floor used for the black grade.
 */
namespace BDWriter
{
    struct BDPresets
    {
        public static int m_i_count = 3;
        public static int m_i_cameraRes = 1;    // 1440x1080
        public static int[] m_i_width = { 1280, 1440, 1920 };   // 720p reduced, 1080p recoommended,1080p best
        public static int[] m_i_height = { 720, 1080, 1080 };
        public static int[] m_i_fps = { 24, 24, 24 };
        public static long[] m_i_bitrate = { 3500, 5400, 6600 };
        public static int m_i_MINIMAL_BITRATE = 1000 * 1000;
    }
}

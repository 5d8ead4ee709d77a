/*
 * Defines numbered identifiers for combinations of video codec, audio codec, container and quality
 * level.
 */
namespace AlvaLin
{
    public enum QualityID
    {
        /// <summary>
        /// Zero is the enum's default, so an unset QualityID reads as UNKNOWN.
        /// </summary>
        UNKNOWN = 0,
        H263_MP3_FLV = 1,
        H264_AAC_FLV_SD = 2,
        H264_AAC_FLV_HD = 3,
        H264_AAC_MP4_SD = 4,
        H264_AAC_MP4_HD = 5,
        H264_AAC_MP4_HD2 = 6,
        H264_AAC_MP4_4K = 7,
        H263_AMR_3GP_LQ = 8,
        MPEG4_AAC_3GP_SQ = 9,
        MPEG4_AAC_3GP_HQ = 10,
        VP6F_MP3_FLV = 11
    }
}

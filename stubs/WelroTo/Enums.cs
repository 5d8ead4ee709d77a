// Stand-in for the engine's WelroTo COM library: its enumerations, as the program names them.
namespace WelroTo
{
    public enum TrackTypeEnum
    {
        TRACK_VIDEO = 16,
        TRACK_AUDIO = 32,
        TRACK_SUBTITLE = 64
    }

    public enum FM_PixelFormat
    {
        FM_PIX_FMT_NONE = -1,
        FM_PIX_FMT_YUV420P = 0,
        FM_PIX_FMT_RGB24 = 2
    }

    public enum FM_SampleFormat
    {
        FM_SAMPLE_FMT_NONE = -1,
        FM_SAMPLE_FMT_U8,
        FM_SAMPLE_FMT_S16,
        FM_SAMPLE_FMT_S32,
        FM_SAMPLE_FMT_FLT,
        FM_SAMPLE_FMT_DBL
    }

    public enum FM_ChannelLayout
    {
        FM_CH_LAYOUT_UNKNOWN = 0,
        FM_CH_LAYOUT_MONO = 4,
        FM_CH_LAYOUT_STEREO = 3
    }

    public enum FM_CodecID
    {
        FM_CODEC_ID_NONE = 0,
        FM_CODEC_ID_DVD_SUBTITLE = 0x17000
    }

    public enum FM_CODEC_ID
    {
        CODEC_ID_NONE = 0
    }
}

// Stand-in for the engine's FMMediaSourceLib COM library: its enumerations, as the program names them.
namespace FMMediaSourceLib
{
    public enum MediaSourceMediaType
    {
        FM_MEDIATYPE_VIDEO = 16,
        FM_MEDIATYPE_AUDIO = 32,
        FM_MEDIATYPE_SUBTITLE = 64
    }

    public enum MediaSourceTrackTypes
    {
        MEDIATRACKVIDEO = 16,
        MEDIATRACKAUDIO = 32,
        MEDIATRACKSUBTITLE = 64
    }

    public enum FM_MEDIA_TYPE
    {
        FM_MEDIA_VIDEO = 16,
        FM_MEDIA_AUDIO = 32,
        FM_MEDIA_SUBTITLE = 64
    }

    public enum FM_TRACK_TYPE
    {
        FM_TRACK_VIDEO = 16,
        FM_TRACK_AUDIO = 32,
        FM_TRACK_SUBTITLE = 64,
        VIDEO_COMPONENT = 16,
        AUDIO_COMPONENT = 32,
        SUBTITLE_COMPONENT = 64
    }

    public enum MSS_TRACK_TYPE
    {
        MST_VIDEO = 16,
        MST_AUDIO = 32
    }

    public enum FM_TRANSITION
    {
        FM_TRANSITION_NONE,
        FM_TRANSITION_FADE
    }

    public enum PanoramaImageEnum
    {
        PANORAMA_IMAGE_DISABLED,
        PANORAMA_IMAGE_ENABLED
    }

    public enum FM_ERR
    {
        FM_ERR_OK,
        FM_ERR_FAIL
    }

    public enum MediaSourceErrorCodes
    {
        NO_ERROR,
        OPEN_ERROR
    }
}

// Stand-in for the engine's FMTransformBaseLib COM library: its enumerations, as the program names them.
namespace FMTransformBaseLib
{
    public enum FM_TRANSFORM_ROTATE
    {
        FM_TRANSFORM_ROTATE_NONE = 0,
        FM_TRANSFORM_ROTATE_0_DEG = 1,
        FM_TRANSFORM_ROTATE_90_DEG = 2,
        FM_TRANSFORM_ROTATE_180_DEG = 4,
        FM_TRANSFORM_ROTATE_270_DEG = 8
    }

    public enum FM_ASPECT_MODE
    {
        FM_ASPECT_NORMAL,
        FM_ASPECT_IGNORE,
        FM_ASPECT_AUTO
    }

    public enum FM_TRANSFORM
    {
        FM_TRANSFORM_TRACK_VIDEO = 16,
        FM_TRANSFORM_TRACK_AUDIO = 32,
        FM_TRANSFORM_TRACK_SUBTITLE = 64
    }
}

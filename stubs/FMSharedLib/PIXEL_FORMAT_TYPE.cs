// Stand-in for the engine's FMSharedLib COM library: pixel formats of a frame.
namespace FMSharedLib
{
    public enum PIXEL_FORMAT_TYPE
    {
        PIXEL_FORMAT_YUV420P = 0,
        PIXEL_FORMAT_RGB_24 = 2
    }
}

// Stand-in for the engine's PrineLinUtilsLib rotate transform.
namespace PrineLinUtilsLib
{
    public class TransformRotate
    {
    }
}

/*
 * Opens a SingleVideoInfo at a DetectMode, exposing completion and an error code.
 */
namespace AlvaLin
{
    public interface IDetector
    {
        bool Open(SingleVideoInfo info, DetectMode level);
        bool isCompleted { get; }
        uint Error { get; }
    }
}

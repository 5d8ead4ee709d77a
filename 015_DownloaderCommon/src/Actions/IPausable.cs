/*
 * Contract for something that can be paused and later resumed.
 */
namespace DownloaderCommon.Actions
{
    public interface IPausable
    {
        void Pause();
        void Resume();
    }
}

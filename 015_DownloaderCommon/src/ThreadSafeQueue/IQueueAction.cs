/*
 * A unit of work that the queue runs via Execute.
 */
namespace DownloaderCommon.ThreadSafeQueue
{
    public interface IQueueAction
    {
        void Execute();
    }
}

/*
 * Contract with Wait and a Continue call that takes and returns a count.
 */
namespace DownloaderCommon.Actions
{
    public interface IWaitable
    {
        void Wait();
        int Continue(int count);
    }
}

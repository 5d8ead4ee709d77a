/*
 * Exposes the processed amount and the current speed, both as doubles.
 */
namespace DownloaderCommon.Actions
{
    public interface IProcessed
    {
        double Processed { get; }

        double Speed { get; }
    }
}

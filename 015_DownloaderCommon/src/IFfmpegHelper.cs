/*
 * Starts an ffmpeg run described by a format string and its arguments.
 */
namespace DownloaderCommon
{
    public interface IFfmpegHelper
    {
        void Start(string format, params object[] arguments);
    }
}

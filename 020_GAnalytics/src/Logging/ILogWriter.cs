/*
 * Sink for single lines of log text.
 */
namespace GAnalytics.Logging
{
    public interface ILogWriter
    {
        void WriteLine(string str);
    }
}

/*
 * Discards every line; it is the default when no log switch is given.
 */
namespace GAnalytics.Logging
{
    public class DevNullLogWriter : ILogWriter
    {
        public void WriteLine(string str)
        {
        }
    }
}

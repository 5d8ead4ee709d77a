/*
 * Writes one text entry per sent parameter: the prefix, the sender's full type name and the
 * parameter's JSON, followed by an empty line.
 */
using GAnalytics.Parameters;

namespace GAnalytics.Logging
{
    public class AnalyticsEventLogger : IAnalyticsEventLogger
    {
        private readonly string _prefix;
        private readonly ILogWriter _logWriter;

        public AnalyticsEventLogger(string prefix, ILogWriter logWriter)
        {
            _prefix = prefix;
            _logWriter = logWriter;
        }

        public void Log(object sender, IParameter parameter)
        {
            // A null sender yields a null name, which interpolates as empty text.
            var collectorName = sender?.GetType().ToString();
            // For AmplitudeParameter this serializes again, restamping Time to the logging moment.
            _logWriter.WriteLine($"{_prefix} {collectorName} {parameter.GetEscapedString()}");
            _logWriter.WriteLine(string.Empty);
        }
    }
}

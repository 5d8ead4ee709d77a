/*
 * Picks the log writer once per process from command-line switches and hands out that same
 * instance afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GAnalytics.Logging
{
    public static class LogWriterFactory
    {
        private static ILogWriter _instance;

        public static ILogWriter GetInstance()
        {
            if (_instance == null)
            {
                var args = Environment.GetCommandLineArgs();
                // Arguments must match exactly; when both switches are present, the console one
                // wins.
                if (args.Contains("-analyticslog=console"))
                {
                    _instance = new ConsoleLogWriter();
                }
                else if (args.Contains("-analyticslog=file"))
                {
                    // The file sits next to the entry assembly as analyticsLog.txt.
                    _instance = new FileLogWriter(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "analyticsLog.txt"));
                }
                else
                {
                    _instance = new DevNullLogWriter();
                }
            }
            return _instance;
        }
    }
}

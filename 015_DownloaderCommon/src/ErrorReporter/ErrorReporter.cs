/*
 * Writes a crash-style report into a folder under the common application data directory, using the
 * next unused numbered CallStackUI file name. Report picks a new path on every call, then writes
 * file and line headers followed by one numbered entry per report line. Both methods catch every
 * exception, so reporting never throws to the caller.
 */
using System;
using System.IO;

namespace DownloaderCommon.ErrorReporter
{
    public class ErrorReporter
    {
        const string _callStackTraceDirectory = @"Dravoto\DravotoVideoDownloader";
        static string _callStackTraceUiPath;

        public static void SetCallStackVariable()
        {
            try
            {
                var callStackDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _callStackTraceDirectory);
                if (!Directory.Exists(callStackDir))
                    Directory.CreateDirectory(callStackDir);

                int idx = 0;
                string path;

                // Counts up from 0 until a name is free: with CallStackUI0.txt and
                // CallStackUI1.txt present, the path becomes CallStackUI2.txt.
                do
                    path = Path.Combine(callStackDir, String.Format("{0}{1}.txt", "CallStackUI", idx++));
                while (File.Exists(path));
                _callStackTraceUiPath = path;
            }
            catch (Exception)
            {
            }
        }

        public static void Report(string report, string filename, string linenumber)
        {
            try
            {
                SetCallStackVariable();
                using (StreamWriter file = File.CreateText(_callStackTraceUiPath))
                {
                    file.WriteLine("FileName = {0}", filename);
                    file.WriteLine("Line = {0}", linenumber);
                    file.WriteLine("CodeType = Managed");
                    file.WriteLine("CrashThreadId = {0}", 666);
                    file.WriteLine("[CallStack]");

                    // Splitting on CRLF drops empty lines, so a\r\n\r\nb gives UICallStackLine0 =
                    // a and UICallStackLine1 = b; apostrophes become spaces.
                    var lines = report.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    for (var idx = 0; idx < lines.Length; ++idx)
                        file.WriteLine("UICallStackLine{0} = {1} ", idx, lines[idx].Replace('\'', ' '));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

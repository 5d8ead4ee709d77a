/*
 * Appends each line, plus an empty line, to one file, creating the file first if it is absent.
 */
using System.IO;

namespace GAnalytics.Logging
{
    public class FileLogWriter : ILogWriter
    {
        private readonly string _filePath;

        public FileLogWriter(string filePath)
        {
            _filePath = filePath;
        }

        public void WriteLine(string str)
        {
            if (!File.Exists(_filePath))
            {
                // Dispose closes the handle that File.Create opens, so the append below can open
                // the file.
                File.Create(_filePath).Dispose();
            }

            File.AppendAllLines(_filePath, new[]
            {
                str,
                string.Empty,
            });
        }
    }
}

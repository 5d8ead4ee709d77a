/*
 * Writes log lines to the console, creating a console window for the process on first use.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace GAnalytics.Logging
{
    public class ConsoleLogWriter : ILogWriter
    {
        private bool _consoleAllocated;

        [DllImport("Kernel32", EntryPoint = "AllocConsole")]
        public static extern void AllocConsole();

        [DllImport("Kernel32", EntryPoint = "FreeConsole")]
        public static extern void FreeConsole();

        public void WriteLine(string str)
        {
            // Skipped under a debugger; otherwise done once per instance, tracked by
            // _consoleAllocated.
            if (!_consoleAllocated && !Debugger.IsAttached)
            {
                AllocConsole();
                Console.OpenStandardOutput();
                _consoleAllocated = true;
            }
            Console.WriteLine(str);
        }
    }
}

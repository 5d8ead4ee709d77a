/*
 * Sends console output through IConsole so callers can substitute it.
 */
using System;
using System.Diagnostics.CodeAnalysis;


namespace MigrationTool.Utils
{
    [ExcludeFromCodeCoverage]
    internal class ConsoleWrapper : IConsole
    {
        public void WriteLine(string message)
        {
            Console.WriteLine(message);
        }
    }
}

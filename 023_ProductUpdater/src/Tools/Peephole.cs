using System.Diagnostics;

namespace ProductUpdater.Tools
{
    /// <summary>
    /// Writes diagnostic lines to the trace listeners.
    /// </summary>
    public class Peephole : IPeephole
    {
        public void WriteLine(string message)
        {
            Trace.WriteLine(message);
        }
    }
}

using System.Runtime.InteropServices;

namespace VideoConverter.Tools
{
    /// <summary>
    /// Keeps the system and the display awake while a burn runs.
    /// </summary>
    public static class PreventSleep
    {
        private const uint EsContinuous = 0x80000000;
        private const uint EsSystemRequired = 0x00000001;
        private const uint EsDisplayRequired = 0x00000002;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint flags);

        public static void PreventMonitorPowerdown()
        {
            SetThreadExecutionState(EsContinuous | EsSystemRequired | EsDisplayRequired);
        }
    }
}

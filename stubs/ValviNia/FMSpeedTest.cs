// Stand-in for the engine's ValviNia COM library: the speed test finishes at once and reports no speed-up.
using System.Runtime.InteropServices;

namespace ValviNia
{
    [ComImport, Guid("3777ECF9-632B-4580-9963-0E71C60C6401"), CoClass(typeof(FMSpeedTestClass))]
    public interface FMSpeedTest
    {
        int Progress { get; }
        void SetSource([MarshalAs(UnmanagedType.IUnknown)] object source);
        void SetTrackFormat(int trackType, int trackIndex, [MarshalAs(UnmanagedType.IUnknown)] object format);
        void StartTest(FM_SPEEDTEST_MODE mode);
        void StopTest();
        void GetResults(out int resultNoDXVA, out int resultDXVA);
    }

    public class FMSpeedTestClass : FMSpeedTest
    {
        public object Source { get; private set; }
        public object Format { get; private set; }
        public FM_SPEEDTEST_MODE Mode { get; private set; }
        public int Progress { get { return -1; } }

        public void SetSource(object source) { Source = source; }
        public void SetTrackFormat(int trackType, int trackIndex, object format) { Format = format; }
        public void StartTest(FM_SPEEDTEST_MODE mode) { Mode = mode; }
        public void StopTest() { }

        public void GetResults(out int resultNoDXVA, out int resultDXVA)
        {
            resultNoDXVA = 0;
            resultDXVA = 0;
        }
    }
}

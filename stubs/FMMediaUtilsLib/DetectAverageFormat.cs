// Stand-in for the engine's FMMediaUtilsLib COM library: the "average" format of a source is the format of its first track of each kind.
using System.Runtime.InteropServices;

namespace FMMediaUtilsLib
{
    [ComImport, Guid("87E4E71E-B87E-48E3-A1D0-3BED2AD18302"), CoClass(typeof(DetectAverageFormatClass))]
    public interface DetectAverageFormat
    {
        int Progress { get; }
        void SetSource([MarshalAs(UnmanagedType.IUnknown)] object source);
        void Search();
        void Cancel();
        object GetTrackCodecFormat(int trackType, int trackIndex);
    }

    public class DetectAverageFormatClass : DetectAverageFormat
    {
        object _source;

        public int Progress { get { return -1; } }
        public void SetSource(object source) { _source = source; }
        public void Search() { }
        public void Cancel() { }
        public object GetTrackCodecFormat(int trackType, int trackIndex) { return _source == null ? null : ((dynamic)_source).GetTrackCodecFormat(trackType, 0); }
    }
}

// Stand-in for the engine's FMMediaUtilsLib COM library: the search ends at once and gives a blank frame of the source's video size.
using System.Runtime.InteropServices;
using FMTransformBaseLib;

namespace FMMediaUtilsLib
{
    [ComImport, Guid("87E4E71E-B87E-48E3-A1D0-3BED2AD18315"), CoClass(typeof(ThumbnailSearchClass))]
    public interface ThumbnailSearch
    {
        int Progress { get; }
        void SetSource([MarshalAs(UnmanagedType.IUnknown)] object source);
        void Search();
        void Cancel();
        void Close();
        object Read();
    }

    public class ThumbnailSearchClass : ThumbnailSearch
    {
        object _source;

        public int Progress { get { return -1; } }
        public void SetSource(object source) { _source = source; }
        public void Search() { }
        public void Cancel() { }
        public void Close() { _source = null; }

        public object Read()
        {
            dynamic video = _source == null ? null : ((dynamic)_source).GetTrackCodecFormat(16, 0);
            return video == null ? null : new MediaDataVideoClass((int)video.Width, (int)video.Height);
        }
    }
}

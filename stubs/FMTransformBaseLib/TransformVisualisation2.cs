// Stand-in for the engine's audio visualisation transform: keeps its output format and preset.
using System.Runtime.InteropServices;

namespace FMTransformBaseLib
{
    [ComImport, Guid("6B17FC28-1C8A-461A-9BD9-781F46F2FF04"), CoClass(typeof(TransformVisualisation2Class))]
    public interface TransformVisualisation2 : TransformBase
    {
        int FillRandomData { get; set; }
        void Init([MarshalAs(UnmanagedType.IUnknown)] object formatVideo, int flags, string preset);
        string GetActivePreset();
    }

    public class TransformVisualisation2Class : TransformBaseClass, TransformVisualisation2
    {
        string _preset;

        public int FillRandomData { get; set; }
        public object FormatVideo { get; private set; }

        public void Init(object formatVideo, int flags, string preset)
        {
            FormatVideo = formatVideo;
            _preset = preset;
        }

        public string GetActivePreset() { return _preset; }
    }
}

// Stand-in for the engine's WelroTo COM library: the subtitle codec format coclass; keeps what it is set.
using System.Runtime.InteropServices;

namespace WelroTo
{
    [ComImport, Guid("B666A837-BA9D-4894-9977-1037C562A101"), CoClass(typeof(FormatCodecSubtitleClass))]
    public interface FormatCodecSubtitle : IFormatCodecBase
    {
        FM_CodecID CodecID { get; set; }
    }

    public class FormatCodecSubtitleClass : FormatCodecSubtitle
    {
        public int Type { get; set; }
        public int IsUseExtraData { get; set; }
        public object GetExtraData() { return null; }
        public FM_CodecID CodecID { get; set; }
    }
}

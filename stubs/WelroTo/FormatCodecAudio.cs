// Stand-in for the engine's WelroTo COM library: the audio codec format coclass; keeps what it is set.
using System.Runtime.InteropServices;

namespace WelroTo
{
    [ComImport, Guid("B666A837-BA9D-4894-9977-1037C562A1FF"), CoClass(typeof(FormatCodecAudioClass))]
    public interface FormatCodecAudio : IFormatCodecAudio
    {
        int AVCodecID { get; set; }
        FM_CodecID CodecID { get; set; }
        int CodecTag { get; set; }
        int FrameSize { get; set; }
        string Language { get; set; }
        FM_SampleFormat SampleFormat { get; set; }
        FM_ChannelLayout ChannelLayout { get; set; }
    }

    public class FormatCodecAudioClass : FormatCodecAudio
    {
        public int Type { get; set; }
        public string CodecBSTR { get; set; }
        public int Bitrate { get; set; }
        public int IsUseExtraData { get; set; }
        public object GetExtraData() { return null; }
        public int SampleRate { get; set; }
        public int Channels { get; set; }
        public int AVCodecID { get; set; }
        public FM_CodecID CodecID { get; set; }
        public int CodecTag { get; set; }
        public int FrameSize { get; set; }
        public string Language { get; set; }
        public FM_SampleFormat SampleFormat { get; set; }
        public FM_ChannelLayout ChannelLayout { get; set; }
    }
}

/*
 * Flat, public-field snapshot of an audio codec description, taken from a WelroTo FormatCodecAudio
 * at construction. Later changes to the source object do not reach this copy.
 */
using System;
using WelroTo;

namespace AlvaLin
{
    /// <summary>
    /// Copy of the audio codec settings from the WelroTo object, kept as a plain class so
    /// that it can be serialised.
    /// </summary>
    [Serializable]
    public sealed class FormatCodecAudioAdapter
    {
        /// <summary>
        /// Used by serializers. Every field keeps its default, except SampleFormat, which is set
        /// explicitly to FM_SAMPLE_FMT_NONE.
        /// </summary>
        public FormatCodecAudioAdapter()
        {
            
        }

        public FormatCodecAudioAdapter(FormatCodecAudio fmAudio)
        {
            this.Bitrate = fmAudio.Bitrate;
            // The source exposes channel layout, codec ID and sample format as raw numbers. They
            // are cast to the local enums without range checks, so an unknown number is kept as an
            // unnamed enum value.
            this.ChannelLayout = (ChannelLayout)fmAudio.ChannelLayout;
            this.Channels = fmAudio.Channels;
            this.CodecBSTR = fmAudio.CodecBSTR;
            this.CodecID = (CodecID)(fmAudio.AVCodecID);
            this.CodecTag = fmAudio.CodecTag;
            this.FrameSize = fmAudio.FrameSize;
            this.IsUseExtraData = fmAudio.IsUseExtraData;
            this.Language = fmAudio.Language;
            this.SampleFormat = (SampleFormat)fmAudio.SampleFormat;
            this.SampleRate = fmAudio.SampleRate;
            this.Type = fmAudio.Type;
        }
        public int Bitrate;
        public ChannelLayout ChannelLayout;
        public int Channels;
        public string CodecBSTR;
        public CodecID CodecID;
        public int CodecTag;
        public int FrameSize;
        public int IsUseExtraData;
        public string Language;
        public SampleFormat SampleFormat = SampleFormat.FM_SAMPLE_FMT_NONE;
        public int SampleRate;
        public int Type;
    }
}

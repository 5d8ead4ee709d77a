/*
 * Flat, public-field snapshot of a video codec description, copied from a WelroTo FormatCodecVideo
 * at construction. QualityInfo's equality operators compare qualities only by Width and Height
 * from this object.
 */
using System;
using WelroTo;

namespace AlvaLin
{
    /// <summary>
    /// Copy of the video codec settings from the WelroTo object, kept as a plain class so
    /// that it can be serialised.
    /// </summary>
    [Serializable]
    public sealed class FormatCodecVideoAdapter
    {
        /// <summary>
        /// Used by serializers. Every field keeps its default, except PixelFormat, which is set
        /// explicitly to FM_PIX_FMT_NONE.
        /// </summary>
        public FormatCodecVideoAdapter()
        {
            
        }

        public FormatCodecVideoAdapter(FormatCodecVideo fmVideo)
        {
            this.AspectX = fmVideo.AspectX;
            this.AspectY = fmVideo.AspectY;
            this.Bitrate = fmVideo.Bitrate;
            this.CodecBSTR = fmVideo.CodecBSTR;
            // Codec ID and pixel format arrive as raw numbers and are cast to the local enums
            // unchecked. A number with no named member survives as an unnamed value.
            this.CodecID = (CodecID)(fmVideo.AVCodecID);
            this.CodecTag = fmVideo.CodecTag;
            this.FrameAspectX = fmVideo.FrameAspectX;
            this.FrameAspectY = fmVideo.FrameAspectY;
            this.FrameRate = fmVideo.FrameRate;
            this.Height = fmVideo.Height;
            this.IsUseExtraData = fmVideo.IsUseExtraData;
            this.PassCount = fmVideo.PassCount;
            this.PixelFormat = (PixelFormat)fmVideo.PixelFormat;
            // The time base is kept as a separate numerator and denominator, while FrameRate is
            // stored as a double.
            this.TimeBaseDen = fmVideo.TimeBaseDen;
            this.TimeBaseNum = fmVideo.TimeBaseNum;
            this.Type = fmVideo.Type;
            this.Width = fmVideo.Width;
        }
        public int AspectX;
        public int AspectY;
        public int Bitrate;
        public string CodecBSTR;
        public CodecID CodecID;
        public int CodecTag;
        public int FrameAspectX;
        public int FrameAspectY;
        public double FrameRate;
        public int Height;

        public int IsUseExtraData;
        public int PassCount;
        public PixelFormat PixelFormat = PixelFormat.FM_PIX_FMT_NONE;
        public int TimeBaseDen;
        public int TimeBaseNum;

        public int Type;
        public int Width;
    }
}

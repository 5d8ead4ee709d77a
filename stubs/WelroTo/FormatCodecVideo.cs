// Stand-in for the engine's WelroTo COM library: the video codec format coclass; keeps what it is set, its frame rate is its time base's.
using System.Runtime.InteropServices;

namespace WelroTo
{
    [ComImport, Guid("BAAD6AA7-889D-4DB4-8666-F71544310E82"), CoClass(typeof(FormatCodecVideoClass))]
    public interface FormatCodecVideo : IFormatCodecVideo
    {
        int Width { get; set; }
        int Height { get; set; }
        int AspectX { get; set; }
        int AspectY { get; set; }
        int FrameAspectX { get; set; }
        int FrameAspectY { get; set; }
        double FrameRate { get; set; }
        int AVCodecID { get; set; }
        int CodecTag { get; set; }
        int PassCount { get; set; }
        FM_PixelFormat PixelFormat { get; set; }
        FM_CodecID CodecID { get; set; }
        string Options { get; set; }
        string this[int pass] { get; set; }
        int Orientation { get; set; }
        void InitByFrameAspect(int newWidth, int newHeight, int newFrameAspectX, int newFrameAspectY);
        FormatCodecVideo CreateCopy();
    }

    public class FormatCodecVideoClass : FormatCodecVideo
    {
        string[] _passOptions = new string[2];

        public int Type { get; set; }
        public string CodecBSTR { get; set; }
        public int Bitrate { get; set; }
        public int IsUseExtraData { get; set; }
        public object GetExtraData() { return null; }
        public int TimeBaseNum { get; set; }
        public int TimeBaseDen { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int AspectX { get; set; }
        public int AspectY { get; set; }
        public int FrameAspectX { get; set; }
        public int FrameAspectY { get; set; }

        /// <summary>
        /// Frames per second: the time base's inverse (TimeBaseDen / TimeBaseNum); setting it sets the time base.
        /// </summary>
        public double FrameRate
        {
            get { return TimeBaseNum > 0 ? (double)TimeBaseDen / TimeBaseNum : 0; }
            set
            {
                TimeBaseNum = 1000;
                TimeBaseDen = (int)System.Math.Round(value * 1000);
            }
        }

        public int AVCodecID { get; set; }
        public int CodecTag { get; set; }
        public int PassCount { get; set; }
        public FM_PixelFormat PixelFormat { get; set; }
        public FM_CodecID CodecID { get; set; }
        public string Options { get; set; }
        public string this[int pass] { get { return _passOptions[pass]; } set { _passOptions[pass] = value; } }
        public int Orientation { get; set; }

        public void InitBySampleAspect(int newWidth, int newHeight, int newSampleAspectX, int newSampleAspectY)
        {
            Width = newWidth;
            Height = newHeight;
            AspectX = newSampleAspectX;
            AspectY = newSampleAspectY;
            FrameAspectX = newWidth * newSampleAspectX;
            FrameAspectY = newHeight * newSampleAspectY;
        }

        public void InitByFrameAspect(int newWidth, int newHeight, int newFrameAspectX, int newFrameAspectY)
        {
            Width = newWidth;
            Height = newHeight;
            FrameAspectX = newFrameAspectX;
            FrameAspectY = newFrameAspectY;
            AspectX = newFrameAspectX * newHeight;
            AspectY = newFrameAspectY * newWidth;
        }

        public FormatCodecVideo CreateCopy()
        {
            var copy = (FormatCodecVideoClass)MemberwiseClone();
            copy._passOptions = (string[])_passOptions.Clone();
            return copy;
        }
    }
}

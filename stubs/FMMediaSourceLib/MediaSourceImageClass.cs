// Stand-in for the engine's FMMediaSourceLib COM library: a still image as a video source of the image's size.
using FMTransformBaseLib;
using WelroTo;

namespace FMMediaSourceLib
{
    public class MediaSourceImageClass : MediaSourceBase, MediaSourceImage
    {
        public sbyte PanoramaEnabled { get; set; }
        public int[] PanoramaParams { get; private set; }

        public override int Open(string fileName)
        {
            int result = base.Open(fileName);
            if (result != 0)
                return result;
            try
            {
                using (var image = System.Drawing.Image.FromFile(fileName))
                    SetSizeBySampleAspect(image.Width, image.Height, 1, 1);
                return 0;
            }
            catch (System.Exception)
            {
                return 1;
            }
        }

        public object Read()
        {
            var video = GetTrackCodecFormat(16, 0) as FormatCodecVideo;
            return video == null ? null : new MediaDataVideoClass(video.Width, video.Height);
        }

        public void SetSizeByFrameAspect(int width, int height, int frameAspectX, int frameAspectY)
        {
            var video = GetTrackCodecFormat(16, 0) as FormatCodecVideo ?? new FormatCodecVideo();
            video.InitByFrameAspect(width, height, frameAspectX, frameAspectY);
            SetTrackCodecFormat(16, 0, video);
        }

        public void SetPanoramaParams(int startX, int startY, int startZoom, int endX, int endY, int endZoom)
        {
            PanoramaParams = new[] { startX, startY, startZoom, endX, endY, endZoom };
        }
    }
}

using FMMediaSourceLib;
using FMTransformBaseLib;

namespace ConverterCommon.Services.Watermark
{
    /// <summary>
    /// Lays the program's watermark over the video track of a source.
    /// </summary>
    public class WatermarkService
    {
        public const int VideoTrackType = 16;

        public WatermarkService(string text)
        {
            Text = text;
        }

        public string Text { get; }

        /// <summary>
        /// Puts the watermark (a subtitle of Text) in front of the transforms of the first video track.
        /// </summary>
        public virtual void AddWatermark(MediaSource source)
        {
            TransformQueue queue = new TransformQueue();
            queue.Add(new TransformSubtitle { Text = Text });
            if (source.GetTrackTransform(VideoTrackType, 0) is TransformBase current)
                queue.Add(current);
            source.SetTrackTransform(VideoTrackType, 0, queue);
        }
    }
}

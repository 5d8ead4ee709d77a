using ConverterCommon.Models.Tracks;
using VideoConverter.Models.ConvertSettings;
using FMTransformBaseLib;

namespace ConverterCommon.Models
{
    public class DVDTransformQueueGenerator : TransformQueueGenerator
    {
        public DVDTransformQueueGenerator(IDVDSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Resize is queued before the frame-rate change, so frames reach the DVD frame rate
        /// already at the output size.
        /// </summary>
        protected override void AddBaseTransforms(ITransformQueue trQueue, IVideoTrack track)
        {
            base.AddBaseTransforms(trQueue, track);
            var trFrameRate = new TransformFrameRate { OutputFramerate = _settings.VideoFormat.FrameRate };
            var trResize = new TransformResize();
            trResize.InitByCodecFormat(_settings.VideoFormat);
            // Black padding fills the area the resized picture leaves uncovered in the target
            // frame.
            trResize.SetPadColor(0, 0, 0); 
            trQueue.Add(trResize);
            trQueue.Add(trFrameRate);
        }
    }
}

using FMTransformBaseLib;
using VideoConverter.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;

namespace ConverterCommon.Models
{
    /// <summary>
    /// Extends the base queue with the DVD-specific steps: resizing to the target format's frame
    /// size and converting to its frame rate.
    /// </summary>
    public class DVDTransformQueueGenerator: TransformQueueGenerator
    {
        public DVDTransformQueueGenerator(IDVDSettings settings)
        {
            _settings = settings;
        }
        protected override void AddBaseTransforms(ITransformQueue trQueue, IVideoTrack track)
        {
            base.AddBaseTransforms(trQueue, track);

            var trFPS = new TransformFrameRate()
            {
                OutputFramerate = _settings.VideoFormat.FrameRate
            };
            
            var trResize = new TransformResize();
            trResize.InitByCodecFormat(_settings.VideoFormat);
            // Padding left over by the resize is filled with black.
            trResize.SetPadColor(0, 0, 0);

            // The resize is queued before the frame-rate change, so both run after whatever the
            // base transforms added.
            trQueue.Add(trResize);
            trQueue.Add(trFPS);
        }
    }
}

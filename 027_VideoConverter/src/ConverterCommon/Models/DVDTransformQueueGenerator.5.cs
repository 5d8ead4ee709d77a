using System;
using ConverterCommon.Models.Tracks;
using FMTransformBaseLib;
using VideoConverter.Models.ConvertSettings;

namespace ConverterCommon.Models
{
    public class DVDTransformQueueGenerator : TransformQueueGenerator
    {
        public DVDTransformQueueGenerator(IDVDSettings settings)
        {
            _settings = settings;
        }
        
        protected override void AddBaseTransforms(ITransformQueue trQueue, IVideoTrack track)
        {
            base.AddBaseTransforms(trQueue, track);

            // Both transforms are created from COM class IDs, so the matching COM classes must be
            // registered on the machine or CreateInstance fails.
            var trFpsTransform = (TransformFrameRate)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("A539DC29-FE52-433B-81D7-34D79149E534")));
            trFpsTransform.OutputFramerate = _settings.VideoFormat.FrameRate;

            var trResize = (TransformResize)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("8F75E71D-6CE1-43E2-A8C2-2EF1A320955B")));
            trResize.InitByCodecFormat(_settings.VideoFormat);
            // Padding added while fitting the frame to the DVD size is filled black.
            trResize.SetPadColor(0, 0, 0);

            // Resize is queued before the frame-rate step, so frames are scaled before the rate is
            // converted.
            trQueue.Add(trResize);
            trQueue.Add(trFpsTransform);
        }
    }
}

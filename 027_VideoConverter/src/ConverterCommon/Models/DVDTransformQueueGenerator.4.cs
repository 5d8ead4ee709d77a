using System;
using VideoConverter.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using FMTransformBaseLib;
using System.Runtime.InteropServices;

namespace ConverterCommon.Models
{
    public partial class DVDTransformQueueGenerator : TransformQueueGenerator
    {
        public DVDTransformQueueGenerator(IDVDSettings settings)
            : base()
        {
            _settings = settings;
        }

        /// <summary>
        /// Base transforms run first, then the DVD resize, then the frame-rate change.
        /// </summary>
        protected override void AddBaseTransforms(ITransformQueue trQueue, IVideoTrack track)
        {
            base.AddBaseTransforms(trQueue, track);

            // Both transforms are COM objects created by CLSID; creation throws if the class is
            // not registered on the machine.
            Guid clsid = new Guid("{A539DC29-FE52-433B-81D7-34D79149E534}");
            TransformFrameRate fr = (TransformFrameRate)Activator.CreateInstance(Type.GetTypeFromCLSID(clsid));
            fr.OutputFramerate = _settings.VideoFormat.FrameRate;

            Guid clsidTransform = new Guid("{8F75E71D-6CE1-43E2-A8C2-2EF1A320955B}");
            TransformResize resizer = (TransformResize)Activator.CreateInstance(Type.GetTypeFromCLSID(clsidTransform));
            resizer.InitByCodecFormat(_settings.VideoFormat);
            // Padding added when fitting the frame to the DVD format is black.
            resizer.SetPadColor(0, 0, 0);

            // Resize is queued before frame-rate conversion, so frames are resized before their
            // rate is changed.
            trQueue.Add(resizer);
            trQueue.Add(fr);
        }
    }
}

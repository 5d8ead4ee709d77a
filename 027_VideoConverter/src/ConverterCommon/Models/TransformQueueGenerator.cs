using VideoConverter.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using FMTransformBaseLib;

namespace ConverterCommon.Models
{
    public class TransformQueueGenerator
    {
        protected IDVDSettings _settings;

        protected virtual void AddBaseTransforms(ITransformQueue trQueue, IVideoTrack track)
        {
        }
    }
}

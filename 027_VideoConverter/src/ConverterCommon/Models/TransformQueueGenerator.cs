using VideoConverter.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using FMMediaSourceLib;
using FMTransformBaseLib;

namespace ConverterCommon.Models
{
    /// <summary>
    /// Puts a format's transforms on a track's video: after the ones its source already has, the generator's own.
    /// </summary>
    public class TransformQueueGenerator
    {
        protected IDVDSettings _settings;

        public void SetTransforms(MediaSource source, IVideoTrack track)
        {
            TransformQueue queue = new TransformQueue();
            if (source.GetTrackTransform((int)MSS_TRACK_TYPE.MST_VIDEO, 0) is TransformBase current)
                queue.Add(current);
            AddBaseTransforms(queue, track);
            source.SetTrackTransform((int)MSS_TRACK_TYPE.MST_VIDEO, 0, queue);
        }

        protected virtual void AddBaseTransforms(ITransformQueue trQueue, IVideoTrack track)
        {
        }
    }
}

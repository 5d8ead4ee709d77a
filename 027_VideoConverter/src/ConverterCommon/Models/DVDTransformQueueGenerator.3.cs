using ConverterCommon.Models;
using FMTransformBaseLib;
using VideoConverter.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;

namespace ConverterCommon.Models
{
	public class DVDTransformQueueGenerator : TransformQueueGenerator
	{
		public DVDTransformQueueGenerator(IDVDSettings settings)
		{
			_settings = settings;
		}

		/// <summary>
		/// Frames are resized to the DVD format with black padding, and the resize is queued before
		/// the frame rate change.
		/// </summary>
		protected override void AddBaseTransforms(ITransformQueue trQueue, IVideoTrack track)
		{
			base.AddBaseTransforms(trQueue, track);

			var frTr = new TransformFrameRate {OutputFramerate = _settings.VideoFormat.FrameRate};
			TransformResize resize = new TransformResize();
			resize.InitByCodecFormat(_settings.VideoFormat);
			resize.SetPadColor(0, 0, 0);

			trQueue.Add(resize);
			trQueue.Add(frTr);
		}
	}
}

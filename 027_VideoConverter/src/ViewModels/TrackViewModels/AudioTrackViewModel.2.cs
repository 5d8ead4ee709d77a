/*
 * View model for an audio-only track that shows a picture in place of video. The picture comes
 * either from a user-chosen image file or from a preset PNG named after the visualization preset.
 * The constructor sets a placeholder, then SetVisualizationImage replaces it. Edit runs the audio
 * editor, logs statistics and, when asked, rebuilds the picture through UpdateImageAsync. Each
 * path that sets Image also writes _track.Thumbnail, falling back to preview_blue, and marks
 * auto-crop Finished.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ConverterCommon.Models.Tracks;
using Common;
using Common.Tools;
using ConverterCommon.Properties;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using GAnalytics.Common;
using VideoConverter.ViewModels.EditViewModels;
using Image = System.Drawing.Image;
using AutoCropState = ConverterCommon.Models.Tracks.Track.AutoCropState;

namespace VideoConverter.ViewModels.TrackViewModels
{
	public class AudioTrackViewModel : TrackViewModel
	{
        static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        public AudioTrackViewModel(AudioTrack track, bool join, IAnalyticsCollectorProvider collectorProvider,
			IEnvironmentProvider environmentProvider, ApplicationSettings applicationSettings) : 
            base(track, join, collectorProvider, environmentProvider, null, null, applicationSettings)
		{
			// Auto-crop starts as Ignore, and the preview_blue placeholder is set before
			// SetVisualizationImage runs. That call then marks auto-crop Finished.
			_track.AutoCropCalcState = AutoCropState.Ignore;
			_track.Thumbnail = Resources.preview_blue;
			Image = Resources.preview_blue;

			AudioProps = new AudioPropsViewModel(AudioPropsText(_track.AudioFormat), null, true, false);
			
			SetVisualizationImage();
		}
	    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "error output")]
		public override string VideoProps 
		{
			get
			{
				var trackAudio = _track as AudioTrack;
				
                // With an image visualization, the file name is shown, or a fixed text if the path
                // cannot be parsed. Otherwise the preset name is shown.
                if (trackAudio.IsImageVisualization)
                {
                    try { return Path.GetFileName(trackAudio.ImageFileName); }
                    catch (Exception) { return "Dravoto"; }
                }

				return trackAudio.VisualisationPreset;
			}
		}

		public override bool VideoPropsVisibility
		{
			get
			{
				var trackAudio = _track as AudioTrack;

				// The line is hidden only when image visualization is on and no image file name is
				// set.
				return !(trackAudio.IsImageVisualization) || !string.IsNullOrEmpty(trackAudio.ImageFileName);
			}
		}

		public override bool AudioPropsArrayVisibility
		{
			get
			{
				return false;
			}
		}

		protected override void Edit()
		{
			// The editor starts at the track's current time, and the time is copied back after the
			// editor closes.
			var vm = new AudioEditViewModel
			{
				CurrentTime = CurrentTime
			};

            var trackAudio = (AudioTrack)_track;

            _logger.Info("Open player");
			// The key from the task start is kept so LogTaskEnd can close the same session after
			// the view model is disposed.
			var bufKey = StatisticLog.LogTaskStart(StatisticKeys.AudioEditorSession);
			var edited = vm.Edit(trackAudio);

            if (edited)
            {
				StatisticLog.LogValues(StatisticKeys.AudioEdited, true);
                OnPropertyChanged("VideoProps");
                OnPropertyChanged("VideoPropsVisibility");
                // The picture is rebuilt only when the editor reports MustUpdateImage.
                if (vm.MustUpdateImage)
                    UpdateImageAsync();
                IsEdited = _track.IsEdited;
            }
            else
            {
				StatisticLog.LogValues(StatisticKeys.AudioEdited, false);
            }

			vm.Dispose();

			_logger.Info("Player closed");
			StatisticLog.LogTaskEnd(bufKey);

			CurrentTime = vm.CurrentTime;
		}

        /// <summary>
        /// Passed as the abort delegate to GetThumbnailImage. It returns false, so generation is
        /// never cancelled.
        /// </summary>
        public bool ThumbnailCallback() { return false; }

        /// <summary>
        /// Runs on the calling thread. For image visualization it builds a thumbnail from the file,
        /// or uses the default image if the file is missing. Otherwise it reloads the preset
        /// picture.
        /// </summary>
        public void UpdateImageAsync()
        {
            if (((AudioTrack)_track).IsImageVisualization)
            {
                if (File.Exists(((AudioTrack)_track).ImageFileName))
                {
                    var bitmap = new Bitmap(((AudioTrack)_track).ImageFileName);
                    int thumbnailWidth, thumbnailHeight;
                    // ThumbnailMaker derives the thumbnail width and height from the source
                    // bitmap's dimensions.
                    ThumbnailMaker.ThumbnailSize(bitmap.Width, bitmap.Height, out thumbnailWidth, out thumbnailHeight);

                    System.Drawing.Image.GetThumbnailImageAbort callback = ThumbnailCallback;
                    Image = (Bitmap)bitmap.GetThumbnailImage(thumbnailWidth, thumbnailHeight, callback, IntPtr.Zero);
                    // The source bitmap is released once the thumbnail has been made.
                    bitmap.Dispose();
                }
                else
                {
                    Image = DefaultVisualizationImage;
                }
                UpdateImage();

                _track.Thumbnail = _image ?? Resources.preview_blue;
                _track.AutoCropCalcState = AutoCropState.Finished;
            }
            else
            {
                SetVisualizationImage();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "error output")]
		private void SetVisualizationImage()
		{
		    try
			{
                // The path is StartupPath\MiroVia\Images\Visualization\ plus the lower-cased
                // preset name and ".png". For example, preset "Waves" becomes waves.png. A null
                // preset throws at ToLower and falls into the catch.
                var presetImagePath = Path.Combine(Application.StartupPath,
                        Path.Combine("MiroVia\\Images\\Visualization",
                            ((AudioTrack)_track).VisualisationPreset.ToLower() + ".png"));

                // A missing preset file gives ThumbnailMaker.NoImage, not an exception.
                Image = File.Exists(presetImagePath) ? new Bitmap(presetImagePath) : ThumbnailMaker.NoImage;
			}
      
            catch (Exception ex)
            {
                _logger.ErrorException("Exception: ", ex);
                // Any failure is logged and the default visualization image is used instead.
                Image = DefaultVisualizationImage;
            }

			_track.Thumbnail = _image ?? Resources.preview_blue;
			_track.AutoCropCalcState = AutoCropState.Finished;
        }
    }
}

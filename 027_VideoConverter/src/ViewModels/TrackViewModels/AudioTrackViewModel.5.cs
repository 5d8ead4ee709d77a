/*
 * Shows an audio track as a list item whose picture is either a user-chosen image or a bundled
 * picture named after the visualisation preset. The constructor sets a placeholder thumbnail,
 * builds the audio properties view once and then loads the preset picture. Edit opens an audio
 * editor, logs statistics around the session and, after a confirmed edit, raises property changes
 * and refreshes the picture when the editor asks. Both picture paths end by copying the picture
 * into the track's thumbnail and marking auto-crop as done.
 */
using System;
using System.Drawing;
using System.IO;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Properties;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using DravotoConverterCommon.Exceptions;
using NLog;
using VideoConverter.Tools.Dispatch;
using VideoConverter.ViewModels.EditViewModels;
using Common=Common;


namespace VideoConverter.ViewModels.TrackViewModels
{
    public class AudioTrackViewModel : TrackViewModel
	{
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly AudioPropsViewModel _audioProps;

        public AudioTrackViewModel(AudioTrack track, bool join) : base(track, join)
		{
			// PendingCrop lasts only until SetVisualizationImage at the end of the constructor,
			// which sets Done on every path.
			_track.AutoCropCalcState = Track.AutoCropState.PendingCrop;
            _track.Thumbnail = Resources.preview_blue;
            Image = Resources.preview_blue;
			// The properties text is computed once from the format given here, and AudioProps
			// returns this same instance.
			_audioProps = new AudioPropsViewModel(AudioPropsText(track.AudioFormat), null, true, false);
			SetVisualizationImage();
		}

		public override AudioPropsViewModel AudioProps
		{
			get { return _audioProps; }
		}

		public override string VideoProps
		{
			get
			{
                var track = _track as AudioTrack;
                if (track.IsImageVisualization)
                {
                    try
                    {
                        // If the stored path can't be parsed, a fixed name is returned instead of
                        // throwing from the getter.
                        return System.IO.Path.GetFileName(track.ImageFileName);
                    }
                    catch (Exception)
                    {
                        return "Dravoto";
                    }
                }

	            return track.VisualisationPreset;
			}
		}

		public override bool VideoPropsVisibility
		{
			get
			{
			    var track = _track as AudioTrack;
				// Hidden only in image mode with no file name set; preset mode always shows the
				// preset name.
				return !track.IsImageVisualization || !string.IsNullOrEmpty(track.ImageFileName);
			}
		}

		public override bool AudioPropsArrayVisibility
		{
			get { return false; }
		}

        protected override void Edit()
		{
			var audioEditor = new AudioEditViewModel();
            var lon = (AudioTrack)_track;
            audioEditor.CurrentTime = CurrentTime;
		    _logger.Info("Open player");
		    // The id is closed by LogTaskEnd after the editor returns, whether or not the edit was
		    // confirmed.
		    var lid = Common::StatisticLog.LogTaskStart(StatisticKeys.AudioEditorSession);
			if (audioEditor.Edit(lon))
			{
				Common::StatisticLog.LogValues(StatisticKeys.AudioEdited, true);
			    OnPropertyChanged(VideoPropsString);
                OnPropertyChanged(VideoPropsVisibilityString);

                if (audioEditor.MustUpdateImage)
                {
                    UpdateImageAsync();
                }
                IsEdited = Track.IsEdited;
			}
			else
			{
                Common::StatisticLog.LogValues(StatisticKeys.AudioEdited, false);
			}
			audioEditor.Dispose();
		    _logger.Info("Player closed");
            Common::StatisticLog.LogTaskEnd(lid);
		    // The playback position is carried back so the next Edit opens where this session
		    // stopped.
		    CurrentTime = audioEditor.CurrentTime;
        }

        public bool ThumbnailCallback()
        {
            // Returning false tells GetThumbnailImage to continue, so scaling is never aborted.
            return false;
        }
        
        public void UpdateImageAsync()
        {
            if ((_track as AudioTrack).IsImageVisualization)
            {
                // new image selected?
                if (File.Exists((_track as AudioTrack).ImageFileName))
                {
                    var newImage = new Bitmap((_track as AudioTrack).ImageFileName);
                    int width;
                    int height;
                    // Target size is derived from the source dimensions before scaling.
                    ThumbnailMaker.ThumbnailSize(newImage.Width, newImage.Height, out width, out height);
                    var callback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
                    Image = (Bitmap) newImage.GetThumbnailImage(width, height, callback, IntPtr.Zero);
                    // Releases the full-size bitmap, which GDI+ keeps tied to the source file.
                    newImage.Dispose();
                }
                else
                {
                    Image = DefaultVisualizationImage;
                }

                UpdateImage();
                // Falls back to the blue placeholder if no picture was produced.
                _track.Thumbnail = Image ?? Resources.preview_blue;
                _track.AutoCropCalcState = Track.AutoCropState.Done;
            }
            else
            {
                SetVisualizationImage();
            }
        }

        private void SetVisualizationImage()
        {
            try
            {
                // For preset "Bars" this resolves to the startup folder plus
                // MiroVia\Images\Visualization\Bars.png.
                string path = Path.Combine(System.Windows.Forms.Application.StartupPath, Path.Combine("MiroVia\\Images\\Visualization", (_track as AudioTrack).VisualisationPreset + ".png"));
                if (File.Exists(path))
                {
                    Image = new Bitmap(path);
                    }
                else
                {
                    Image = ThumbnailMaker.NoImage;
                }
            }
            catch (Exception e)
            {
                // Any load failure is logged and replaced by the default visualisation picture.
                _logger.ErrorException("Exception: ", e);
                Image = DefaultVisualizationImage;
            }

            _track.Thumbnail = Image ?? Resources.preview_blue;
            _track.AutoCropCalcState = Track.AutoCropState.Done;
        }

    }
}

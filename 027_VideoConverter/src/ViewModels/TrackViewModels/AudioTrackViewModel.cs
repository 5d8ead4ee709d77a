/*
 * The view model for an audio-only track. With no video to preview, its image comes from a
 * user-chosen picture or from a PNG named after the visualization preset. The constructor and
 * UpdateImageAsync both set the track thumbnail and reset auto-crop, so every image change asks
 * for auto-crop to be worked out again. Edit runs the audio editor and refreshes text and image
 * when it reports changes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using Analytics;
using Analytics.Events.FVC;
using Common;
using Common.Services;
using ConverterCommon.Models.Tracks;
using ConverterCommon.DataConverters;
using GAnalytics.Common;
using VideoConverter.Commands;
using VideoConverter.ViewModels.EditViewModels;
using Monetization.Wizards;
using NLog;
using Common.Tools;
using ConverterCommon.Properties;
using ConverterCommon.Tools;
using AlvaLin;
using ConverterCommon.ViewModels;

namespace VideoConverter.ViewModels.TrackViewModels
{
	public class AudioTrackViewModel : TrackViewModel
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		public AudioTrackViewModel(AudioTrack track, bool join, IAnalyticsCollectorProvider collectorProvider, IEnvironmentProvider environmentProvider,
			ApplicationSettings applicationSettings, IAnalytics analytics, ISellingWizardsManager sellingWizardsManager, ILicenseValidator megaPackLicenseValidator)
            :base(track, join, collectorProvider, environmentProvider, null, null, applicationSettings, analytics, sellingWizardsManager, megaPackLicenseValidator)
		{
			// SetVisualizationImage at the end of the constructor sets this to NotCalced, so
			// NotCalcable does not last past construction.
			_track.AutoCropCalcState = Track.AutoCropState.NotCalcable;
			_track.SetDefaultThumbnail(Resources.preview_blue);
			Image = Resources.preview_blue;
			AudioProps = new AudioPropsViewModel(AudioPropsText(track.AudioFormat));
			SetVisualizationImage();
		}

		public override string VideoProps
		{
			get
			{
				var audioTrack = (AudioTrack)_track;
				if (!audioTrack.IsImageVisualization)
				{
					// In preset mode, the preset name is shown in place of video properties.
					return audioTrack.VisualisationPreset;
				}

				string fileName;
				try
				{
					fileName = Path.GetFileName(audioTrack.ImageFileName);
				}
				catch (Exception)
				{
					// If the image path is not valid, GetFileName throws and the fixed text
					// "Dravoto" is shown instead.
					fileName = "Dravoto";
				}
				return fileName;
			}
		}

		public override bool VideoPropsVisibility
		{
			get
			{
				var audioTrack = (AudioTrack)_track;
				// Hidden only in image mode with no image path chosen.
				return !audioTrack.IsImageVisualization || !string.IsNullOrEmpty(audioTrack.ImageFileName);
			}
		}

		public override bool AudioPropsArrayVisibility => false;

		protected override void Edit()
		{
			// CurrentTime goes into the editor and is read back after it closes, so the playhead
			// position is kept between sessions.
			var vm = new AudioEditViewModel {CurrentTime = CurrentTime};
			var audioTrack = (AudioTrack)_track;

			_logger.Info("Open player");
			// The handle ties this session's start to the LogTaskEnd call below, which runs
			// whether or not the edit was accepted.
			var eventHandle = StatisticLog.LogTaskStart(StatisticKeys.AudioEditorSession);

			if (vm.Edit(audioTrack))
			{
				StatisticLog.LogValues(StatisticKeys.AudioEdited, true);
				OnPropertyChanged("VideoProps");
				OnPropertyChanged("VideoPropsVisibility");

				// The image is reloaded only when the editor says so, which avoids decoding the
				// file after every edit.
				if (vm.MustUpdateImage)
				{
					UpdateImageAsync();
				}

				IsEdited = Track.IsEdited;
			}
			else
			{
				StatisticLog.LogValues(StatisticKeys.AudioEdited, false);
			}

			vm.Dispose();
			_logger.Info("Player closed");
			StatisticLog.LogTaskEnd(eventHandle);
			CurrentTime = vm.CurrentTime;
		}

		public bool ThumbnailCallback()
		{
			// GetThumbnailImage needs an abort callback; returning false means it never aborts.
			return false;
		}

		public void UpdateImageAsync()
		{
			var audioTrack = (AudioTrack)_track;

			if (audioTrack.IsImageVisualization)
			{
				if (File.Exists(audioTrack.ImageFileName))
				{
					Bitmap thumb = BitmapCreator.FromFile(audioTrack.ImageFileName);
					// ThumbnailSize works out the target size from the source width and height;
					// the full bitmap is disposed once the scaled copy exists.
					ThumbnailMaker.ThumbnailSize(thumb.Width, thumb.Height, out int width, out int height);
					var imageAbort = new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback);
					Image = (Bitmap)thumb.GetThumbnailImage(width, height, imageAbort, IntPtr.Zero);
					thumb.Dispose();
					_track.SetMediaSourceOrDefaultThumbnail(Image, Resources.preview_blue);
				}
				else
				{
					Image = DefaultVisualizationImage;
					_track.SetDefaultThumbnail(Image);
				}

				UpdateImage();
				// A new image means any earlier crop result no longer applies.
				_track.AutoCropCalcState = Track.AutoCropState.NotCalced;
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
				// Builds StartupPath\MiroVia\Images\Visualization\<preset>.png with the preset in
				// lower case; for example, preset "Bars" looks for bars.png.
				string fileName = Path.Combine(System.Windows.Forms.Application.StartupPath,
					Path.Combine(@"MiroVia\Images\Visualization", ((AudioTrack)_track).VisualisationPreset.ToLower() + ".png"));
				if (File.Exists(fileName))
				{
					Image = BitmapCreator.FromFile(fileName);
					_track.SetMediaSourceThumbnail(Image);
				}
				else
				{
					Image = ThumbnailMaker.NoImage;
					_track.SetDefaultThumbnail(ThumbnailMaker.NoImage);
				}
			}
			catch (Exception)
			{
				Image = DefaultVisualizationImage;
				_track.SetDefaultThumbnail(Image);
			}

			_track.AutoCropCalcState = Track.AutoCropState.NotCalced;
		}
	}
}

/*
 * Shows an audio-only track in the track list with a preview picture taken either from a
 * user-chosen image file or from a preset PNG under the startup folder. The constructor first sets
 * the default blue thumbnail and then loads the preset image. UpdateImageAsync chooses between the
 * two sources. UpdateImageAsync and SetVisualizationImage both set the track thumbnail and then
 * allow crop calculation. Edit runs the audio editor inside a logged statistics task. When the
 * track was edited, it refreshes the bound properties and, if the editor asks for it, the picture.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Analytics;
using GAnalytics.Common;
using Common;
using Common.ExtensionMethods;
using Common.Services;
using Common.Tools;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Properties;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using NLog;
using VideoConverter.ViewModels.EditViewModels;

namespace VideoConverter.ViewModels.TrackViewModels
{
    public partial class AudioTrackViewModel : TrackViewModel
    {
        static AudioTrackViewModel()
        {
            _logger = LogManager.GetCurrentClassLogger();
        }

        public AudioTrackViewModel(AudioTrack track, bool join, IAnalyticsCollectorProvider collectorProvider, IEnvironmentProvider environmentProvider, 
            ApplicationSettings applicationSettings, IAnalytics analytics) : base(track, join, collectorProvider, 
            environmentProvider, null, null, applicationSettings, analytics)
        {
            _track.AutoCropCalcState = Track.AutoCropState.NoCrop;    // no crop calculation; show full image
            _track.SetDefaultThumbnail(Resources.preview_blue);
            Image = Resources.preview_blue;

            // Audio properties come from the track's audio format text; the visualization image is
            // loaded only after the default thumbnail is in place.
            AudioProps = new AudioPropsViewModel(AudioPropsText(_track.AudioFormat), null, true, false);
            SetVisualizationImage();
        }

        public override string VideoProps
        {
            get
            {
                var audioTrack = _track as AudioTrack;
                // Without an image visualization, the preset name is what is shown.
                if (!audioTrack.IsImageVisualization)
                {
                    return audioTrack.VisualisationPreset;
                }

                try
                {
                    // If the stored image path cannot be parsed, the catch returns a fixed
                    // fallback string instead of throwing into the binding.
                    return Path.GetFileName(audioTrack.ImageFileName);
                }
                catch (Exception)
                {
                    return "Dravoto";
                }
            }
        }

        /// <summary>
        /// Hidden only in one case: an image visualization is chosen but no file name has been set
        /// yet.
        /// </summary>
        public override bool VideoPropsVisibility => !(_track as AudioTrack).IsImageVisualization || !string.IsNullOrEmpty((_track as AudioTrack).ImageFileName);

        public override bool AudioPropsArrayVisibility => false;

        protected override void Edit()
        {
            // CurrentTime goes into the editor and is read back at the end, so the playback
            // position carries over from one editing session to the next.
            var audioEditViewModel = new AudioEditViewModel {CurrentTime = CurrentTime};
            var track = (AudioTrack) _track;
            _logger.Info("Open player");
            var playbackTaskId = StatisticLog.LogTaskStart(StatisticKeys.AudioEditorSession);
            var wasEdited = audioEditViewModel.Edit(track);
            if (wasEdited)
            {
                StatisticLog.LogValues(StatisticKeys.AudioEdited, true);
                // The editor may have changed the visualization kind or its image file, so both
                // bound properties are refreshed.
                OnPropertyChanged("VideoProps");
                OnPropertyChanged("VideoPropsVisibility");

                if (audioEditViewModel.MustUpdateImage)
                {
                    UpdateImageAsync();
                }
                // The view model's edited flag is copied from the track after editing.
                IsEdited = Track.IsEdited;
            }
            else
            {
                StatisticLog.LogValues(StatisticKeys.AudioEdited, false);
            }
            audioEditViewModel.Dispose();
            _logger.Info("Player closed");
            StatisticLog.LogTaskEnd(playbackTaskId);
            CurrentTime = audioEditViewModel.CurrentTime;
        }

        /// <summary>
        /// GDI+ abort callback for GetThumbnailImage; returning false never asks to abort.
        /// </summary>
        public bool ThumbnailCallback()
        {
            return false;
        }

        /// <summary>
        /// Runs synchronously on the calling thread, so the image file is read and scaled before
        /// the method returns.
        /// </summary>
        public void UpdateImageAsync()
        {
            if (((AudioTrack)_track).IsImageVisualization)
            {
                if (File.Exists(((AudioTrack)_track).ImageFileName))
                {
                    var bmp = BitmapCreator.FromFile(((AudioTrack) _track).ImageFileName);
                    int width;
                    int height;
                    // Thumbnail width and height are worked out from the source bitmap's size and
                    // written into the out variables.
                    ThumbnailMaker.ThumbnailSize(bmp.Width, bmp.Height, out width, out height);

                    System.Drawing.Image.GetThumbnailImageAbort callBack = ThumbnailCallback;
                    Image = (Bitmap)bmp.GetThumbnailImage(width, height, callBack, IntPtr.Zero);
                    // The full-size bitmap is released once the thumbnail copy exists; only the
                    // thumbnail is kept in Image.
                    bmp.Dispose();
                    // If the thumbnail cannot serve as the media source, the blue preview is used
                    // instead.
                    _track.SetMediaSourceOrDefaultThumbnail(Image, Resources.preview_blue);
                }
                else
                {
                    // If the chosen image file is missing, the default visualization image stands
                    // in for both the view and the track.
                    Image = DefaultVisualizationImage;
                    _track.SetDefaultThumbnail(Image);
                }

                UpdateImage();
                _track.AutoCropCalcState = Track.AutoCropState.CanBeCropped;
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
                // The preset name is lowercased into the file name. For example, preset "Bars"
                // resolves to the startup folder plus MiroVia\Images\Visualization\bars.png.
                var fileName = Path.Combine(Application.StartupPath,
                    @"MiroVia\Images\Visualization\" + ((AudioTrack)_track).VisualisationPreset.ToLower() + ".png");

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
            catch (Exception exc)
            {
                _logger.ErrorException("Exception: ", exc);
                // Any failure while building the path or loading the file, such as a null preset
                // name, falls back to the default visualization image.
                Image = DefaultVisualizationImage;
                _track.SetDefaultThumbnail(Image);
            }

            _track.AutoCropCalcState = Track.AutoCropState.CanBeCropped;   // allow crop calculation
        }
    }
}

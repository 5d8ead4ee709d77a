/*
 * View model for an audio-only track in the conversion list. It has no video frame, so its
 * thumbnail and "video properties" describe its visualization instead. That is either a chosen
 * image file or a named preset whose PNG ships under the startup folder. The constructor and
 * UpdateImageAsync pick the image, update the track's thumbnail, and finally mark
 * AutoCropCalcState Done. Edit runs the audio editor, logs statistics, and refreshes the
 * properties afterwards.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.IO;
using NLog;
using ConverterCommon.DataConverters;
using ConverterCommon.Tools;
using VideoConverter.Tools;
using StatisticKeys = VideoConverter.Tools.StatisticKeys;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;
using ConverterCommon.ViewModels;
using VideoConverter.Commands;
using Common;
using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using Analytics;
using AlvaLin;
using GAnalytics.Common;
using Monetization.Wizards;
using Point = System.Windows.Point;
using Bitmap = System.Drawing.Bitmap;
using Application = System.Windows.Forms.Application;
using ConverterCommon.Properties;

namespace VideoConverter.ViewModels.TrackViewModels
{
    public class AudioTrackViewModel : TrackViewModel
    {
        #region Field

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion // Field

        #region Constructors

        public AudioTrackViewModel(AudioTrack track, bool join, IAnalyticsCollectorProvider collectorProvider,
            IEnvironmentProvider environmentProvider, ApplicationSettings applicationSettings,
            IAnalytics analytics, ISellingWizardsManager sellingWizardsManager, ILicenseValidator megaPackLicenseValidator)
            : base(track, join, collectorProvider, environmentProvider, null, null, applicationSettings, analytics, sellingWizardsManager, megaPackLicenseValidator)
        {
            // Set to Ready here and switched to Done by SetVisualizationImage at the end of this
            // constructor.
            _track.AutoCropCalcState = Track.AutoCropState.Ready;
            _track.SetDefaultThumbnail(Resources.preview_blue);
            Image = Resources.preview_blue;
            // Built from the track's own audio format. The per-stream properties list is hidden,
            // as AudioPropsArrayVisibility shows.
            AudioProps = new AudioPropsViewModel(AudioPropsText(track.AudioFormat), null, true, false);
            SetVisualizationImage();
        }

        #endregion // Constructors

        #region Properties

        public override string VideoProps
        {
            get
            {
                var audioTrack = _track as AudioTrack;

                string file;
                // In image mode the image's file name is shown. If Path.GetFileName throws, for
                // example on invalid path characters, the fixed text "Dravoto" is shown instead.
                // Otherwise the preset name is shown.
                if (audioTrack.IsImageVisualization)
                {
                    try
                    {
                        file = Path.GetFileName(audioTrack.ImageFileName);
                    }
                    catch (Exception)
                    {
                        file = "Dravoto";
                    }
                }
                else return audioTrack.VisualisationPreset;

                return file;
            }
        }

        public override bool VideoPropsVisibility
        {
            get
            {
                var aTrack = _track as AudioTrack;
                // Hidden only when the track is in image mode with no image file chosen.
                return !aTrack.IsImageVisualization || !String.IsNullOrEmpty(aTrack.ImageFileName);
            }
        }

        public override bool AudioPropsArrayVisibility
        {
            get { return false; }
        }// override AudioPropsArrayVisibility

        #endregion // Properties

        #region Methods

        protected override void Edit()
        {
            var editViewModel = new AudioEditViewModel();
            // The editor starts at this line's current position. The position is copied back after
            // the session.
            editViewModel.CurrentTime = CurrentTime;
            
            var track = (AudioTrack)_track;

            _logger.Info("Open player");
            Guid taskGuid = StatisticLog.LogTaskStart(StatisticKeys.AudioEditorSession);
            if (editViewModel.Edit(track))
            {
                StatisticLog.LogValues(StatisticKeys.AudioEdited, true);
                OnPropertyChanged("VideoProps");
                OnPropertyChanged("VideoPropsVisibility");
                if (editViewModel.MustUpdateImage)
                {
                    UpdateImageAsync();
                }

                // Taken from the track after editing, so the line shows whether the editor changed
                // it.
                IsEdited = Track.IsEdited;
            }
            else
            {
                StatisticLog.LogValues(StatisticKeys.AudioEdited, false);
            }

            editViewModel.Dispose();
            _logger.Info("Player closed");
            StatisticLog.LogTaskEnd(taskGuid);

            // Lets the line continue from where the user left off in the editor.
            CurrentTime = editViewModel.CurrentTime;
        }// override Edit()

        /// <summary>
        /// Abort callback required by GetThumbnailImage. Because it returns false, thumbnail
        /// creation is never aborted.
        /// </summary>
        public bool ThumbnailCallback() { return false; }

        public void UpdateImageAsync()
        {
            // Runs synchronously on the calling thread. An image file is used only in image mode
            // and only if it exists; otherwise the image falls back to the default or to the
            // preset.
            if (((AudioTrack)_track).IsImageVisualization)
            {
                if (File.Exists(((AudioTrack)_track).ImageFileName))
                {
                    var thumb = BitmapCreator.FromFile(((AudioTrack)_track).ImageFileName);

                    int width;
                    int height;
                    // The thumbnail size is derived from the source dimensions. The source bitmap
                    // is disposed once the scaled copy exists.
                    ThumbnailMaker.ThumbnailSize(thumb.Width, thumb.Height, out width, out height);
                    System.Drawing.Image.GetThumbnailImageAbort callback = ThumbnailCallback;
                    Image = (Bitmap)thumb.GetThumbnailImage(width, height, callback, IntPtr.Zero);
                    thumb.Dispose();
                    // The track gets the scaled image, or preview_blue as its fallback.
                    _track.SetMediaSourceOrDefaultThumbnail(Image, Resources.preview_blue);
                }
                else
                {
                    // In image mode a missing file gives the default visualization image, not the
                    // preset's image.
                    Image = DefaultVisualizationImage;
                    _track.SetDefaultThumbnail(Image);
                }
                UpdateImage();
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
                // The path is built from the lowercased preset name. For example, a preset "Bars"
                // gives "<startup>\MiroVia\Images\Visualization\bars.png".
                string dll = Path.Combine(Application.StartupPath, @"MiroVia\Images\Visualization",
                                          ((AudioTrack)_track).VisualisationPreset.ToLower() + ".png");
                if (File.Exists(dll))
                {
                    var image = BitmapCreator.FromFile(dll);
                    Image = image;
                    _track.SetMediaSourceThumbnail(Image);
                }
                else
                {
                    // If no image ships for the preset, the generic no-image picture is used.
                    Image = ThumbnailMaker.NoImage;
                    _track.SetDefaultThumbnail(ThumbnailMaker.NoImage);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a null preset, is logged. The line then falls back to the
                // default visualization image.
                _logger.ErrorException("Exception: ", ex);
                Image = DefaultVisualizationImage;
                _track.SetDefaultThumbnail(Image);
            }
            // This sits outside the try, so every path through the method, including a failure,
            // ends in Done.
            _track.AutoCropCalcState = Track.AutoCropState.Done;
        }

        #endregion // Methods

    }
}

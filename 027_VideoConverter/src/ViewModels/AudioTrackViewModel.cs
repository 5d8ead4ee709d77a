/*
 * Shows an audio track in the converter's track list, where the video side is a visualization:
 * either an image the user picked or a named preset whose preview PNG is loaded from the
 * application folder. The constructor marks the track's auto-crop state as in progress, shows a
 * blue placeholder, then loads the preset preview. Both image routines store the resulting
 * thumbnail on the track and set auto-crop to Done. Edit runs the audio editor and, when it is
 * accepted, raises property changes and can rebuild the image from the chosen file.
 */
using System;
using ConverterCommon.Models;
using ConverterCommon.Properties;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NLog;

namespace VideoConverter.ViewModels
{
    public class AudioTrackViewModel : TrackViewModel
    {
        private readonly AudioPropsViewModel _audioProps;

        public AudioTrackViewModel(AudioTrack track, bool join)
            : base(track, join)
        {
            // The state stays InProgress until SetVisualizationImage or UpdateImageAsync sets it
            // to Done, and the placeholder is shown in the meantime.
            _track.AutoCropCalcState = Track.AutoCropState.InProgress;
            _track.Thumbnail = Resources.preview_blue;
            Image = Resources.preview_blue;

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
                var audio = _track as AudioTrack;
                // For an image visualization the caption is the image file name, and a fixed
                // fallback text is returned if GetFileName throws on an invalid path.
                if (audio.IsImageVisualization)
                {
                    try { return Path.GetFileName(audio.ImageFileName); }
                    catch (Exception) { return "Dravoto"; }
                }

                return audio.VisualisationPreset;
            }
        }

        public override bool VideoPropsVisibility
        {
            get
            {
                var audio = _track as AudioTrack;
                // False only when an image visualization has no file chosen yet, so a preset name
                // is always shown.
                return (!audio.IsImageVisualization || !string.IsNullOrEmpty(audio.ImageFileName));
            }
        }

        public override bool AudioPropsArrayVisibility
        {
            get { return false; }
        }

        protected override void Edit()
        {
            var visModel = new Visualization.Model.AudioEditViewModel();
            var track = (AudioTrack)_track;
            visModel.CurrentTime = CurrentTime;
            _logger.Info("Open player");
            var guid = Common.StatisticLog.LogTaskStart(Tools.StatisticKeys.AudioEditorSession);

            // Edit returns true when the changes are accepted, and the statistics record the
            // outcome in both cases.
            if (visModel.Edit(track))
            {
                Common.StatisticLog.LogValues(Tools.StatisticKeys.AudioEdited, true);
                OnPropertyChanged(VideoPropsString);
                OnPropertyChanged(VideoPropsVisibilityString);
                if (visModel.MustUpdateImage)
                    UpdateImageAsync();

                IsEdited = Track.IsEdited;
            }
            else
            {
                Common.StatisticLog.LogValues(Tools.StatisticKeys.AudioEdited, false);
            }
            visModel.Dispose();
            _logger.Info("Player closed");
            Common.StatisticLog.LogTaskEnd(guid);
            // CurrentTime is read back after Dispose, so the editor's playback position carries
            // over to the next Edit call.
            CurrentTime = visModel.CurrentTime;
        }

        public bool ThumbnailCallback()
        {
            // Returning false means GetThumbnailImage is never aborted.
            return false;
        }

        public void UpdateImageAsync()
        {
            // An image file is scaled to the size from ThumbnailMaker.ThumbnailSize, and the
            // full-size bitmap is then disposed; a missing file falls back to the default
            // visualization image.
            if (((AudioTrack)_track).IsImageVisualization)
            {
                if (File.Exists(((AudioTrack)_track).ImageFileName))
                {
                    Bitmap result = new Bitmap(((AudioTrack)_track).ImageFileName);
                    int thumbnailHeight, thumbnailWidth;
                    ThumbnailMaker.ThumbnailSize(result.Width, result.Height, out thumbnailWidth, out thumbnailHeight);
                    System.Drawing.Image.GetThumbnailImageAbort callback = new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback);
                    Image = (Bitmap)result.GetThumbnailImage(thumbnailWidth, thumbnailHeight, callback, IntPtr.Zero);
                    result.Dispose();
                }
                else
                {
                    Image = DefaultVisualizationImage;
                }
                UpdateImage();
                // Falls back to the blue placeholder when _image is null, so this path does not
                // store a null thumbnail.
                _track.Thumbnail = _image ?? Resources.preview_blue;
                _track.AutoCropCalcState = Track.AutoCropState.Done;
            }
            else
            {
                SetVisualizationImage();
            }
        }

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        private void SetVisualizationImage()
        {
            try
            {
                string exePath = Application.StartupPath;
                // The preset name plus ".png" names the preview file, so preset "Bars" gives
                // Bars.png inside the visualization folder, which is then resolved against the
                // startup directory.
                string previewDir = Path.Combine(Path.Combine("MiroVia\\Images\\Visualization", ((AudioTrack)_track).VisualisationPreset + ".png"));

                var fullname = Path.Combine(exePath, previewDir);
                if (File.Exists(fullname))
                {
                    Image = new Bitmap(fullname);
                }
                else
                {
                    // A missing preview shows the no-image picture, while an exception shows the
                    // default visualization image instead.
                    Image = ThumbnailMaker.NoImage;
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception: ", ex);
                Image = DefaultVisualizationImage;
            }
            // Runs after both the normal and the exception branches, so auto-crop state always
            // reaches Done here.
            _track.Thumbnail = _image ?? Resources.preview_blue;
            _track.AutoCropCalcState = Track.AutoCropState.Done;
        }
    }
}

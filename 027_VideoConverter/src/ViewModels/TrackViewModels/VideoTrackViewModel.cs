using System;
using System.Collections.ObjectModel;
using System.Linq;
using Analytics;
using Common;
using Common.Services;
using Common.Tools;
using ConverterCommon.Models.Tracks;
using FMMediaSourceLib;
using GAnalytics.Common;
using Monetization.Wizards;
using NLog;
using VideoConverter.Tools;
using VideoConverter.ViewModels.EditViewModels;
using VideoConverter.Views.TrackClientWatermark;
using WelroTo;

namespace VideoConverter.ViewModels.TrackViewModels
{
    /// <summary>
    /// Row of a video file: its size, and the choice among the file's audio tracks.
    /// </summary>
    public class VideoTrackViewModel : TrackViewModel
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly ThumbnailMaker _thumbnailMaker = new ThumbnailMaker();

        public VideoTrackViewModel(VideoTrack track, bool join, IAnalyticsCollectorProvider collectorProvider, IEnvironmentProvider environmentProvider,
            ITrackClientWatermarkUiService trackClientWatermarkUiService, WatermarkEditorViewModel watermarkEditorViewModel,
            ApplicationSettings applicationSettings, IAnalytics analytics, ISellingWizardsManager sellingWizardsManager, ILicenseValidator megaPackLicenseValidator)
            : base(track, join, collectorProvider, environmentProvider, trackClientWatermarkUiService, watermarkEditorViewModel, applicationSettings, analytics,
                sellingWizardsManager, megaPackLicenseValidator)
        {
            _collectionAudioProps = new ObservableCollection<AudioPropsViewModel>(track.CollectionAudioProps
                .Select((entry, i) => new AudioPropsViewModel(AudioPropsText(AudioFormat(entry)), null, i == track.CurrentAudioIndex)));

            // The row shows the opening picture until the file's thumbnail is found.
            Image = ThumbnailMaker.OpeningImage;
            _thumbnailMaker.ImageCreated = image =>
            {
                Image = image;
                if (image == ThumbnailMaker.NoImage || image == ThumbnailMaker.OpeningImage)
                    _track.SetDefaultThumbnail(image);
                else
                    _track.SetMediaSourceThumbnail(image);
            };
            _thumbnailMaker.CreateImage(track.MediaSource, track.RotateMode);
        }

        /// <summary>
        /// Set when the subtitles list was rebuilt: the row rebinds its combo box once.
        /// </summary>
        public bool MustUpdateSubtitlesDataContext { get; set; }

        public override AudioPropsViewModel AudioProps
        {
            get { return _collectionAudioProps.ElementAtOrDefault(AudioPropsIndex); }
        }

        public override int AudioPropsIndex
        {
            get { return ((VideoTrack)_track).CurrentAudioIndex; }
            set
            {
                // -1 is what a selector reports when nothing is selected: the track keeps its audio track.
                if (value < 0 || value >= _collectionAudioProps.Count)
                {
                    return;
                }

                for (int i = 0; i < _collectionAudioProps.Count; i++)
                {
                    _collectionAudioProps[i].IsChecked = i == value;
                }

                ((VideoTrack)_track).CurrentAudioIndex = value;
                OnPropertyChanged("AudioPropsIndex");
                OnPropertyChanged("AudioProps");
            }
        }

        public override bool AudioPropsArrayVisibility
        {
            get { return _collectionAudioProps.Count > 1; }
        }

        public override bool SingleAudioPropsVisibility
        {
            get { return _collectionAudioProps.Count == 1; }
        }

        /// <summary>
        /// The format of an entry of VideoTrack.CollectionAudioProps: one of the file's audio tracks, an added audio file's first track,
        /// or none (null: no audio).
        /// </summary>
        private static FormatCodecAudio AudioFormat(object entry)
        {
            var source = entry as MediaSource;
            return source != null ? source.GetTrackCodecFormat(FM_TRACK_TYPE.AUDIO_COMPONENT, 0) as FormatCodecAudio : entry as FormatCodecAudio;
        }

        /// <summary>
        /// Plays the file in the video editor; the row keeps the position the editor reached on OK.
        /// </summary>
        protected override void Edit()
        {
            var editor = new VideoEditViewModel { CurrentTime = CurrentTime };

            _logger.Info("Open player");
            Guid guid = StatisticLog.LogTaskStart(StatisticKeys.VideoEditorSession);
            bool edited = editor.Edit((VideoTrack)_track);
            StatisticLog.LogValues(StatisticKeys.VideoEdited, edited);
            if (edited)
                OnPropertyChanged("Duration");
            StatisticLog.LogValues(StatisticKeys.SearchSceneCount, editor.SearchCount);
            editor.Dispose();
            StatisticLog.LogTaskEnd(guid);
            _logger.Info("Player closed");

            CurrentTime = editor.CurrentTime;
        }
    }
}

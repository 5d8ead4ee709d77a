using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Input;
using Analytics;
using Common;
using Common.Services;
using Common.Tools;
using ConverterCommon.DataConverters;
using ConverterCommon.Models.Tracks;
using GAnalytics.Common;
using Monetization.Wizards;
using VideoConverter.Commands;
using VideoConverter.Tools;
using VideoConverter.Views.TrackClientWatermark;
using WelroTo;

namespace VideoConverter.ViewModels.TrackViewModels
{
    /// <summary>
    /// One row of the main window's track list: the track's title, duration, picture and audio choice, with its edit and delete commands.
    /// </summary>
    public abstract class TrackViewModel : ViewModelBase
    {
        protected static readonly Bitmap DefaultVisualizationImage = new Bitmap(ThumbnailMaker.MaxThumbnailWidth, ThumbnailMaker.MaxThumbnailHeight);

        protected Track _track;
        protected Bitmap _image;
        protected ObservableCollection<AudioPropsViewModel> _collectionAudioProps;
        protected bool _insertionNewAudio;
        private bool _isEdited;
        private DelegateCommand _editCommand;
        private DelegateCommand _deleteCommand;

        protected TrackViewModel(Track track, bool join, IAnalyticsCollectorProvider collectorProvider, IEnvironmentProvider environmentProvider,
            ITrackClientWatermarkUiService trackClientWatermarkUiService, WatermarkEditorViewModel watermarkEditorViewModel,
            ApplicationSettings applicationSettings, IAnalytics analytics, ISellingWizardsManager sellingWizardsManager, ILicenseValidator megaPackLicenseValidator)
        {
            _track = track;
        }

        /// <summary>
        /// Raised after the row's track left Track.Tracks: the list that shows the row drops it.
        /// </summary>
        public event EventHandler Deleted;

        public Track Track
        {
            get { return _track; }
        }

        public virtual string Title
        {
            get { return _track.Title; }
            set
            {
                _track.Title = value;
                OnPropertyChanged("Title");
            }
        }

        public virtual string Duration
        {
            get { return TimeSpanToStringConverter.Convert(_track.Duration, includeMs: false); }
        }

        /// <summary>
        /// The picture's size.
        /// </summary>
        public virtual string VideoProps
        {
            get { return _track.VideoFormat == null ? string.Empty : _track.VideoFormat.Width + "x" + _track.VideoFormat.Height; }
        }

        public virtual bool VideoPropsVisibility
        {
            get { return true; }
        }

        public Bitmap Image
        {
            get { return _image; }
            set
            {
                _image = value;
                OnPropertyChanged("Image");
            }
        }

        public virtual AudioPropsViewModel AudioProps { get; set; }

        public virtual ObservableCollection<AudioPropsViewModel> CollectionAudioProps
        {
            get { return _collectionAudioProps; }
            set { _collectionAudioProps = value; }
        }

        public virtual int AudioPropsIndex { get; set; }

        public virtual bool AudioPropsArrayVisibility
        {
            get { return true; }
        }

        public virtual bool SingleAudioPropsVisibility
        {
            get { return true; }
        }

        /// <summary>
        /// Set when the audio list was rebuilt: the row rebinds its combo box once.
        /// </summary>
        public bool MustUpdateAudioDataContext { get; set; }

        /// <summary>
        /// Where the editor's player stands; the next editor session starts there.
        /// </summary>
        public TimeSpan CurrentTime { get; set; }

        public bool IsEdited
        {
            get { return _isEdited; }
            set
            {
                _isEdited = value;
                OnPropertyChanged("IsEdited");
            }
        }

        public virtual bool IsEditButtonVisible
        {
            get { return true; }
        }

        public virtual bool IsRenameButtonVisible
        {
            get { return true; }
        }

        public ICommand EditCommand
        {
            get { return _editCommand ?? (_editCommand = new DelegateCommand(Edit)); }
        }

        public ICommand DeleteCommand
        {
            get { return _deleteCommand ?? (_deleteCommand = new DelegateCommand(Delete)); }
        }

        protected abstract void Edit();

        /// <summary>
        /// Shows the new picture.
        /// </summary>
        public void UpdateImage()
        {
            OnPropertyChanged("Image");
        }

        /// <summary>
        /// "44100 Hz, Stereo, 128 kbps" for the format's sample rate, channels and bit rate.
        /// </summary>
        protected static string AudioPropsText(FormatCodecAudio format)
        {
            if (format == null)
            {
                return QuavaLia.NoAudio;
            }

            return string.Format("{0} Hz, {1}, {2} kbps", format.SampleRate, ChannelsToStringConverter.Convert(format.Channels), format.Bitrate / 1000);
        }

        private void Delete()
        {
            Track.Tracks.Remove(_track);
            Deleted?.Invoke(this, EventArgs.Empty);
        }
    }
}

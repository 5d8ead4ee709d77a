/*
 * Runs the dialog in which an audio track gets its picture: either a generated visualisation
 * preset or a still image. Edit snapshots the track's settings and builds a preview graph. The
 * audio file is read as the audio track. The video track comes either from that same file, with
 * the visualisation transform attached, or from an image source. The graph is wrapped in a cache
 * that the player reads through PMsStreams. Every mode, preset or image change pauses the player,
 * swaps the video track under Lock/Update/Unlock, re-seeks to the current time and resumes. On
 * cancel the snapshot is written back, and Edit returns whether the final state differs from the
 * start.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using WelroTo;
using FMMediaSourceLib;
using FMTransformBaseLib;
using Common;
using System.Windows.Forms;
using System.Windows;
using VideoConverter.Commands;
using VideoConverter.Models;
using VideoConverter.Tools;
using VideoConverter.Views;
using NLog;
using System.Windows.Media.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using PlayerLib;
using Application = System.Windows.Application;
using StatisticKeys = VideoConverter.Tools.StatisticKeys;

namespace VideoConverter.ViewModels
{
	internal class AudioEditViewModel : EditViewModel
	{
		#region NLog

		private static Logger _logger = LogManager.GetCurrentClassLogger();

		#endregion

		#region Binding

		/// <summary>
		/// Property names passed to OnPropertyChanged; the auto-properties below raise no
		/// notifications themselves, so every writer of them raises the matching name explicitly.
		/// </summary>
		private const string VisualisationIndexString = "VisualisationIndex";
		private const string ImageFileNameString = "ImageFileName";
		private const string DropOutPointString = "DropOutPoint";
		private const string DropOutVisibleString = "DropOutVisible";
		private const string IsDravotoVisualisationString = "IsDravotoVisualisation";
		private const string IsImageVisualisationString = "IsImageVisualisation";
		private const string ChooseUserImageVisibilityString = "ChooseUserImageVisibility";
		private const string ChooseVisualizationVisibilityString = "ChooseVisualizationVisibility";
		private const string ImageEnabledString = "ImageEnabled";
		private const string ToolTipNextVisualizationString = "ToolTipNextVisualization";
		private const string ToolTipPrevVisualizationString = "ToolTipPrevVisualization";
        private const string VisualisationString = "Visualisation";
        private const string ImageString = "Image";

		/// <summary>
		/// Filled by the constructor with exactly two entries, the visualisation label first and
		/// the image label second.
		/// </summary>
		public ObservableCollection<string> VideoTypes { get; set; }
        

		public string Title { get; set; }

		/// <summary>
		/// Image mode flag stored on the track; reads false while no track is being edited. Setting
		/// true shows the image chooser, hides the preset chooser and, only on an actual change,
		/// switches the preview to the image. Setting false only flips the flag; rebuilding the
		/// preview as a visualisation is done by the IsDravotoVisualisation setter.
		/// </summary>
		public bool IsImageVisualisation
		{
			get
			{
				if (_track != null)
				{
					return _track.IsImageVisualization;
				}
				else
				{
					return false;
				}
			}
			set
			{
				// Changes requested while the player is seeking are ignored, so the graph is never
				// rebuilt in the middle of a seek.
				if (_audioEditView != null && _audioEditView._viewEditViewManage.player != null && _audioEditView._viewEditViewManage.player.IsSeeking)
					return;

				if (value)
				{
					if (ChooseUserImageVisibility == Visibility.Collapsed)
					{
						ChooseUserImageVisibility = Visibility.Visible;
						OnPropertyChanged(ChooseUserImageVisibilityString);
					}
					if (ChooseVisualizationVisibility == Visibility.Visible)
					{
						ChooseVisualizationVisibility = Visibility.Collapsed;
						OnPropertyChanged(ChooseVisualizationVisibilityString);
					}
				}

                // The opposite flag and ImageEnabled are derived from the same track field, so
                // they are notified here instead of through their own setters.
                if (_track.IsImageVisualization != value)
                {
                    _track.IsImageVisualization = value;
                    OnPropertyChanged(IsDravotoVisualisationString);
                    OnPropertyChanged(ImageEnabledString);
                    if (value)
                    {
                        SetImageVisualization();
                    }
                }

				// Raised on every set, even when nothing changed, because both tooltip texts
				// depend on the current mode.
				OnPropertyChanged(ToolTipNextVisualizationString);
				OnPropertyChanged(ToolTipPrevVisualizationString);
			}
		}

		/// <summary>
		/// Visualisation mode is stored as the inverse of the track's image flag, so the two mode
		/// properties can never both be true.
		/// </summary>
		public bool IsDravotoVisualisation
		{
			get
			{
				if (_track != null)
				{
					return !_track.IsImageVisualization;
				}
				else
				{
					return false;
				}
			}
			set
			{
				// Unlike the other setters this one does nothing without an open view, because
				// switching to a visualisation uses the view's player to pause, seek and resume.
				if (_audioEditView == null)
					return;
				if (_audioEditView._viewEditViewManage.player != null && _audioEditView._viewEditViewManage.player.IsSeeking)
					return;

				if (value)
				{
					if (ChooseVisualizationVisibility == Visibility.Collapsed)
					{
						ChooseVisualizationVisibility = Visibility.Visible;
						OnPropertyChanged(ChooseVisualizationVisibilityString);
					}

					if (ChooseUserImageVisibility == Visibility.Visible)
					{
						ChooseUserImageVisibility = Visibility.Collapsed;
						OnPropertyChanged(ChooseUserImageVisibilityString);
					}
				}

                // Because the stored flag is inverted, equality means a real change: for example
                // value true while IsImageVisualization is still true sets it to false and
                // rebuilds the preview.
                if (_track.IsImageVisualization == value)
                {
                    _track.IsImageVisualization = !value;

                    OnPropertyChanged(IsImageVisualisationString);
                    OnPropertyChanged(ImageEnabledString);
                    if (value)
                    {
                        _logger.Debug("Set dravoto visualization");
                        bool wasPlaying = _audioEditView.player.PlayState == PlayState.Playing;
                        if (wasPlaying)
                        {
                            _audioEditView.player.Pause();
                        }

                        // The transform is re-initialised only when its active preset differs from
                        // the track's preset, which avoids restarting it when returning to the
                        // same preset.
                        if (_visualisation.GetActivePreset() != _track.VisualisationPreset)
                        {
                            _visualisation.FillRandomData = 1;
                            _visualisation.Init(_visualisationFormatVideo, 0, _track.VisualisationPreset);
                        }
                        // Reattaches the visualisation to the audio track and makes the audio file
                        // source video track 0 again, the same arrangement CreateSyncReader uses
                        // for visualisation mode.
                        _audioMediaSource.SetTrackTransform((int)FM_MEDIA_TYPE.FM_MEDIA_AUDIO, 0, _visualisation);
                        // The track swap happens under the cache lock and is followed by Update,
                        // so the cache picks up the new video source.
                        PMsStreams.Lock();
                        _syncReader.RemoveTrack((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0);
                        _syncReader.AddTrack((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0, _audioMediaSource, 0);
                        PMsStreams.Update();
                        PMsStreams.Unlock();
                        // Seeking to the current position restarts reading at the same point with
                        // the new video track; playback resumes only if it was running before the
                        // pause.
                        _audioEditView.player.SeekTo(_audioEditView.player.CurrentTime);
                        if (wasPlaying)
                        {
                            _audioEditView.player.Play();
                        }
                    }
                }
                OnPropertyChanged(ToolTipNextVisualizationString);
                OnPropertyChanged(ToolTipPrevVisualizationString);
            }
		}

		/// <summary>
		/// Path of the image used in image mode. A new value rebuilds the preview only while image
		/// mode is active; otherwise it is just stored for a later switch.
		/// </summary>
		public string ImageFileName
		{
			get
			{
				return _track.ImageFileName;
			}
			set
			{
				if (_track.ImageFileName != value)
				{
					_track.ImageFileName = value;
					if (_track.IsImageVisualization)
					{
						SetImageVisualization();
					}
				}
			}
		}

		/// <summary>
		/// Read-only mirror of the image flag, notified by both mode setters.
		/// </summary>
		public bool ImageEnabled
		{
			get { return _track.IsImageVisualization; }
		}

		/// <summary>
		/// Preset names come from a static list on AudioTrack shared by all tracks;
		/// VisualisationIndex indexes into it.
		/// </summary>
		public ObservableCollection<string> VisualisationPresets
		{
			get { return AudioTrack.VisualisationPresetList; }
		}

		/// <summary>
		/// Stores the preset index on the track. In visualisation mode it also pauses,
		/// re-initialises the transform with the preset at that index and resumes at the same time.
		/// The value must be a valid index into VisualisationPresets; the next/previous commands
		/// keep it within 0..Count-1 through their can-execute checks.
		/// </summary>
		public int VisualisationIndex
		{
			get { return _track.VisualizationIndex; }
			set
			{
				if (_audioEditView != null && _audioEditView._viewEditViewManage.player != null && _audioEditView._viewEditViewManage.player.IsSeeking)
					return;

				_track.VisualizationIndex = value;
				if (!_track.IsImageVisualization)
				{
					bool wasPlaying = false;
					if (_audioEditView != null)
                    {
						wasPlaying = _audioEditView.player.PlayState == PlayState.Playing;
						if (wasPlaying)
						{
							_audioEditView.player.Pause();
						}
					}
					
					//Set Dravoto visualisation
					_lastVisualizationName = _track.VisualisationPreset;
					_visualisation.FillRandomData = 1;
					_visualisation.Init(_visualisationFormatVideo, 0, VisualisationPresets[value]);
					// Pushes the re-initialised transform into the cached streams before the
					// re-seek below.
					PMsStreams.Update();

					if (_audioEditView != null)
					{
						_audioEditView.player.SeekTo(_audioEditView.player.CurrentTime);
						if (wasPlaying)
						{
							_audioEditView.player.Play();
						}
					}
				}
			}
		}

		/// <summary>
		/// Track duration formatted for display by the shared converter.
		/// </summary>
		public string Duration
		{
			get { return TimeSpanToStringConverter.Convert(_track.Duration); }
		}

		/// <summary>
		/// Fractional milliseconds are dropped by the cast; for example 1234.7 ms gives 1234.
		/// </summary>
		public int DurationInMillisec
		{
			get { return (int)_track.Duration.TotalMilliseconds; }
		}

		#endregion

		#region Private variables

		/// <summary>
		/// Codec name set on the video format that the visualisation transform renders into.
		/// </summary>
		private const string VisualisationFormatVideoCodecBSTR = "msmpeg4v2";

		/// <summary>
		/// Upper bound on both the recent-image list kept by Browse and the thumbnail list built by
		/// SetUserImage: the newest entry plus at most three older ones.
		/// </summary>
		private const int CountUserPhoto = 4;

		#region Commands

		private DelegateCommand _browseCommand;
		private DelegateCommand _nextVisualizationCommand;
		private DelegateCommand _prevVisualizationCommand;
		private DelegateCommand _openVisualizationCommand;

		#endregion

		/// <summary>
		/// Track being edited; set by Edit and cleared by Dispose.
		/// </summary>
		private AudioTrack _track;
		/// <summary>
		/// Combines the audio track with the current video source; it is wrapped by _pCache and is
		/// never read directly by the player.
		/// </summary>
		private MediaSourceSyncReader _syncReader;
		/// <summary>
		/// Visualisation transform, attached to the audio source's audio track only while
		/// visualisation mode is active.
		/// </summary>
		private TransformVisualisation2 _visualisation;
		private MediaSourceFile _audioMediaSource;
		private FormatCodecVideo _visualisationFormatVideo;
		private MediaSourceImage _imageMediaSource;
		private AudioEditView _audioEditView;
		private int _imageWidth;
		private int _imageHeight;
		private string _initImageDirectory;
		private static string _sampleImage;
		/// <summary>
		/// Cache over _syncReader. Edit casts it to MediaSourceStreams and stores it as PMsStreams,
		/// which every track swap locks and updates.
		/// </summary>
		private MediaSourceCache _pCache;
		/// <summary>
		/// Snapshot of the track and player state taken by SetStartParams. It is used to restore
		/// the track on cancel and to decide whether anything changed.
		/// </summary>
		private bool _startIsImageVisualization;
		private int _startVisualisationIndex;
		private string _startImageFileName;
		private string[] _startLastBrowseImageFileName;
        private TimeSpan _startCurTime;
		/// <summary>
		/// Statistic value logged on confirm: a preset name, or "Image" after any image was set.
		/// </summary>
		private string _lastVisualizationName = string.Empty;
		#endregion

		#region Public variables

		/// <summary>
		/// Thumbnails of the recent images, newest first. SetUserImage replaces the instance after
		/// clearing the old one, so anything still holding the old collection sees it empty.
		/// </summary>
		public ObservableCollection<BitmapImage> UserPhoto;
		/// <summary>
		/// Recent image paths, newest first. SetStartParams makes it the same instance as
		/// EditLastBrowseImageFileName, so removals here change the shared list directly; Browse
		/// later swaps in a new instance.
		/// </summary>
		public ObservableCollection<string> LastBrowseImageFileName;

		#endregion

		#region Constructor and Destructor

		/// <summary>
		/// Sets the image size to the default player size until SetStartParams reads the real size.
		/// The sample pictures folder is kept as the fallback start folder for Browse.
		/// </summary>
		public AudioEditViewModel()
		{
			_imageWidth = PlayerDefaultWidth;
			_imageHeight = PlayerDefaultHeight;
			VideoTypes = new ObservableCollection<string>();
            VideoTypes.Add(VisualisationString);
            VideoTypes.Add(ImageString);
			_initImageDirectory = Regedit.SpecialFolder_SamplePictures;
			_sampleImage = _initImageDirectory;
		}

		/// <summary>
		/// Closes and releases the cache first, then detaches the visualisation from the audio
		/// source and releases the COM objects this class created. The audio source comes from the
		/// track and is only detached, not released. Release errors are logged and do not stop the
		/// remaining cleanup.
		/// </summary>
		public override void Dispose()
		{
			if (_pCache != null)
			{
				_pCache.Close();
				Marshal.ReleaseComObject(_pCache);
			}
			_audioMediaSource.SetTrackTransform((int)FM_MEDIA_TYPE.FM_MEDIA_AUDIO, 0, null);
			_track = null;
			try
			{
				if (_syncReader != null)
				{
					_syncReader.ReleaseInternalData();
					Marshal.ReleaseComObject(_syncReader);
				}
				if (_visualisationFormatVideo != null)
				{
					Marshal.ReleaseComObject(_visualisationFormatVideo);
				}
				if (_visualisation != null)
				{
                    Marshal.ReleaseComObject(_visualisation);
				}
				if (_imageMediaSource != null)
				{
					Marshal.ReleaseComObject(_imageMediaSource);
				}
			}
			catch (Exception ex)
			{
				_logger.ErrorException("", ex);
			}
			PMsStreams = null;
			UserPhoto = null;
		}

		/// <summary>
		/// True when the mode matches the starting mode and the setting that matters in that mode
		/// also matches. For example, starting in image mode with a.jpg, switching to a preset and
		/// then back to a.jpg gives true. The view calls it through CheckIfStateStart, and Edit
		/// uses it for its return value.
		/// </summary>
		private bool CheckIfFirstState()
		{
			if (_startIsImageVisualization == _track.IsImageVisualization)
			{
				if (!_startIsImageVisualization && _startVisualisationIndex == _track.VisualizationIndex)
					return true;
				else
					if (_startIsImageVisualization && _startImageFileName == _track.ImageFileName)
						return true;
			}
			return false;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns true when the track's picture settings changed, or when an exception closed the
		/// editor. Returns false on cancel, after the starting settings have been written back to
		/// the track.
		/// </summary>
		public bool Edit(AudioTrack track)
		{
			try
			{
				_track = track;

				// Must run before CreateSyncReader, which decides the initial video track from the
				// snapshot of the image flag.
				SetStartParams();
				CreateSyncReader();

				// The queue is set as the video track transform of the cached streams before the
				// window is created.
				var multiThread = new TransformQueue();
				_pCache = new MediaSourceCache();
				_pCache.SetSource(_syncReader);
				_pCache.ThreadStart();                          // let the cache sync thread run

				// The window placement and every later track swap go through PMsStreams, so it
				// must be set before CreateWindow.
				PMsStreams = (MediaSourceStreams)_pCache;
				PMsStreams.SetTrackTransform((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0, multiThread);
				CreateWindow();
				ShowWindow(_audioEditView, _logger);
				RestoreWindowParams();
                // A null dialog result is treated like a cancel.
                if (_audioEditView.DialogResult == null || _audioEditView.DialogResult == false)
				{
					RestorePlayerParamsAfterEdit();
					// Writing the snapshot back undoes all mode, image and preset changes made in
					// the dialog.
					track.IsImageVisualization = _startIsImageVisualization;
					track.ImageFileName = _startImageFileName;
					track.VisualizationIndex = _startVisualisationIndex;
					_audioEditView = null;
					return false;
				}
                else
                {
                    StatisticLog.LogValues(StatisticKeys.AudioVisualization, _lastVisualizationName);
                }
				SetPlayerParamsAfterEdit();
				_audioEditView = null;
			}
			catch (Exception ex)
			{
				_logger.ErrorException("", ex);
				DravotoDialog.Show(QuavaLia.MsgTitlePlayerError, QuavaLia.MsgTextPlayerWillBeClosed);
				return true;
			}
			// Reached only on confirm; the track keeps its edited values.
			return !CheckIfFirstState();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Subscribes the view to CheckIfFirstState and copies the track title for binding.
		/// </summary>
		private void CreateWindow()
		{
            _audioEditView = new AudioEditView();
			PlaceWindow(_audioEditView, (MediaSource)PMsStreams);
			_audioEditView.CheckIfStateStart += CheckIfFirstState;
			this.Title = _track.Title;
		}

		/// <summary>
		/// Sets MustUpdateImage to true by default; SetPlayerParamsAfterEdit clears it again when
		/// nothing relevant changed.
		/// </summary>
		private void RestoreWindowParams()
		{
			SaveWindowBounds(_audioEditView);
			MustUpdateImage = true;
		}

		/// <summary>
		/// Cancel path: restores the starting playback time but keeps the volume and mute chosen in
		/// the dialog. The shared recent list is refilled from the snapshot array, because the
		/// dialog may have removed entries from it through the shared instance.
		/// </summary>
		private void RestorePlayerParamsAfterEdit()
		{
			CurrentTime = _startCurTime;
			Volume = _audioEditView.Volume;
			Mute = _audioEditView.Mute;
			MustUpdateImage = false;
			EditLastBrowseImageFileName.Clear();
			for (int i = 0; i < _startLastBrowseImageFileName.Count(); i++)
			{
				EditLastBrowseImageFileName.Add(_startLastBrowseImageFileName[i]);
			}
		}

		/// <summary>
		/// Confirm path: keeps the dialog's recent list, volume, mute and playback time.
		/// MustUpdateImage is cleared only when the mode and the setting of that mode are
		/// unchanged. The chosen preset becomes the default index for later tracks.
		/// </summary>
		private void SetPlayerParamsAfterEdit()
		{
			EditLastBrowseImageFileName = LastBrowseImageFileName;
			Volume = _audioEditView.Volume;
			Mute = _audioEditView.Mute;
			CurrentTime = _audioEditView.player.CurrentTime;

			if (_track.IsImageVisualization == _startIsImageVisualization)
			{
				if (_track.IsImageVisualization)
				{
					if (_track.ImageFileName == _startImageFileName)
						MustUpdateImage = false;
				}
				else
				{
					if (_track.VisualizationIndex == _startVisualisationIndex)
						MustUpdateImage = false;
				}
			}
			if (!_track.IsImageVisualization)
				AudioTrack.DefaultVisualizationIndex = _track.VisualizationIndex;
		}

		/// <summary>
		/// The array copy is independent of the shared list, so later edits to the list do not
		/// alter the snapshot. The image size starts from the current player size.
		/// </summary>
		private void SetStartParams()
		{
			LastBrowseImageFileName = new ObservableCollection<string>();
			LastBrowseImageFileName = EditLastBrowseImageFileName;
			_startLastBrowseImageFileName = EditLastBrowseImageFileName.ToArray();
			_startIsImageVisualization = _track.IsImageVisualization;
			_startCurTime = CurrentTime;
			_startVisualisationIndex = _track.VisualizationIndex;
			_startImageFileName = _track.ImageFileName;
			_imageWidth = PlayerWidth;
			_imageHeight = PlayerHeight;
		}

		/// <summary>
		/// The visualisation renders into a video format with a 1/25 time base, YUV420P pixels and
		/// the default player size. Only the mode in the snapshot decides which video track is
		/// added. An image that cannot be used falls back to visualisation mode.
		/// </summary>
		private void CreateSyncReader()
		{
            _audioMediaSource = _track.MediaSource as MediaSourceFile;
			_imageMediaSource = new MediaSourceImage();
			_visualisationFormatVideo = new FormatCodecVideo();
			_visualisationFormatVideo.CodecBSTR = VisualisationFormatVideoCodecBSTR;
			_visualisationFormatVideo.TimeBaseNum = 1;
			_visualisationFormatVideo.TimeBaseDen = 25;
			_visualisationFormatVideo.Bitrate = 1333333;
			_visualisationFormatVideo.PixelFormat = FM_PixelFormat.FM_PIX_FMT_YUV420P;
			_visualisationFormatVideo.InitBySampleAspect(PlayerDefaultWidth, PlayerDefaultHeight, 1, 1);
			_visualisation = new TransformVisualisation2();
			_visualisation.FillRandomData = 1;
			_visualisation.Init(_visualisationFormatVideo, 0, _track.VisualisationPreset);

			// The transform is attached only in visualisation mode; in image mode the audio track
			// plays without it.
			if (_startIsImageVisualization)
			{
				ChooseUserImageVisibility = Visibility.Visible;
				ChooseVisualizationVisibility = Visibility.Collapsed;
				if (_audioMediaSource != null)
				{
					_audioMediaSource.SetTrackTransform((int)FM_MEDIA_TYPE.FM_MEDIA_AUDIO, 0, null);
				}
			}
			else
			{
				ChooseUserImageVisibility = Visibility.Collapsed;
				ChooseVisualizationVisibility = Visibility.Visible;
				if (_audioMediaSource != null)
				{
					_audioMediaSource.SetTrackTransform((int)FM_MEDIA_TYPE.FM_MEDIA_AUDIO, 0, _visualisation);
				}
			}

			// The audio track is always the audio file. The video track is the same file
			// (visualisation) or the image source.
			_syncReader = new MediaSourceSyncReader();
            _syncReader.AddTrack((int)FM_MEDIA_TYPE.FM_MEDIA_AUDIO, 0, _audioMediaSource, 0);
			if (!_startIsImageVisualization)
			{
				_syncReader.AddTrack((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0, _audioMediaSource, 0);
			}
			else
			{


				// Any of three failures falls back to the default visualisation: the image does
				// not open, it has no video format, or it reports zero width or height.
				if (_imageMediaSource.Open(ImageFileName) == (int)FM_ERR.FM_ERR_OK)
				{
					var vFormat = _imageMediaSource.GetTrackCodecFormat((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0) as FormatCodecVideo;
					if (vFormat != null)
					{
                        if (vFormat.Width != 0 && vFormat.Height != 0)
						{
							if (_audioMediaSource != null)
							{
								// The still image gets the audio's duration so the video track
								// lasts as long as the sound.
								_imageMediaSource.DurationOriginal = _audioMediaSource.DurationOriginal;
							}
							_imageMediaSource.SetSizeBySampleAspect(_imageWidth, _imageHeight, 1, 1);
							_imageMediaSource.PanoramaEnabled = 0;
							_syncReader.RemoveTrack((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0);
							_syncReader.AddTrack((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0, _imageMediaSource, 0);
						}
						else
						{
							SetDefaultVisualizationAtStart();
						}
					}
					else
					{
						SetDefaultVisualizationAtStart();
					}
				}
				else
				{
					SetDefaultVisualizationAtStart();
				}
			}
		}

		/// <summary>
		/// Start-time fallback, called from CreateSyncReader before the cache and window exist, so
		/// it swaps tracks without Lock/Update. It reports the error and removes the bad file from
		/// the recent list; if the file is not listed, it removes the first entry instead. It then
		/// loads a thumbnail for the new first entry and switches the track to the default preset.
		/// </summary>
		private void SetDefaultVisualizationAtStart()
		{
			DravotoDialog.Show(QuavaLia.MsgTitleOpeningError, QuavaLia.MsgTextPlayerOpenSourceError + " " + _startImageFileName);
			if (LastBrowseImageFileName.Count > 0)
			{
				if (LastBrowseImageFileName.Contains(ImageFileName))
				{
					LastBrowseImageFileName.Remove(ImageFileName);
				}
				else
				{
					LastBrowseImageFileName.RemoveAt(0);
				}
			}
			if (LastBrowseImageFileName.Count > 0)
			{
				SetUserImage(0);
			}
			_track.IsImageVisualization = false;
			_track.VisualizationIndex = AudioTrack.DefaultVisualizationIndex;
			_audioMediaSource.SetTrackTransform((int)FM_MEDIA_TYPE.FM_MEDIA_AUDIO, 0, _visualisation);
			_syncReader.RemoveTrack((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0);
			_syncReader.AddTrack((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0, _audioMediaSource, 0);

			ChooseUserImageVisibility = Visibility.Collapsed;
			ChooseVisualizationVisibility = Visibility.Visible;
		}

		/// <summary>
		/// Switches the preview to the current ImageFileName. The visualisation transform is
		/// detached before the image is opened. On success the track's video format takes the
		/// image's aspect, the image gets the audio duration and the player size, and it replaces
		/// video track 0 under the cache lock. Any failure goes to SetDefaultVisualization, and the
		/// player is then re-seeked and resumed in both cases.
		/// </summary>
		private void SetImageVisualization()
		{
			if (_audioEditView != null && _audioEditView._viewEditViewManage.player != null && _audioEditView._viewEditViewManage.player.IsSeeking)
				return;

			bool wasPlaying = false;
			if (_audioEditView != null)
			{
				wasPlaying = _audioEditView.player.PlayState == PlayState.Playing;
				if (wasPlaying)
				{
					_audioEditView.player.Pause();
				}
			}
			_audioMediaSource.SetTrackTransform((int)FM_MEDIA_TYPE.FM_MEDIA_AUDIO, 0, null);
			if (_imageMediaSource.Open(ImageFileName) == (int)FM_ERR.FM_ERR_OK)
			{
				_lastVisualizationName = "Image";
				var videoFormat = (FormatCodecVideo)_imageMediaSource.GetTrackCodecFormat((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0);

				if (videoFormat != null)
				{
                    if (videoFormat.Width != 0 && videoFormat.Height != 0)
					{
						((IFormatCodecVideo)_track.VideoFormat).InitBySampleAspect(videoFormat.Width, videoFormat.Height, 1, 1);
						_imageMediaSource.DurationOriginal = _audioMediaSource.DurationOriginal;
						_imageMediaSource.SetSizeBySampleAspect(_imageWidth, _imageHeight, 1, 1);
						_imageMediaSource.PanoramaEnabled = 0;
						PMsStreams.Lock();
						_syncReader.RemoveTrack((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0);
						_syncReader.AddTrack((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0, _imageMediaSource, 0);
						PMsStreams.Update();
						PMsStreams.Unlock();
					}
					else
					{
						SetDefaultVisualization();
					}
				}
				else
				{
					SetDefaultVisualization();
				}
			}
			else
			{
				SetDefaultVisualization();
			}
			if (_audioEditView != null)
			{
				_audioEditView.player.SeekTo(_audioEditView.player.CurrentTime);
				if (wasPlaying)
				{
					_audioEditView.player.Play();
				}
			}
		}

		/// <summary>
		/// Runtime fallback for an unusable image. It drops the bad path, or the first entry, from
		/// the recent list and tries the next listed image. In image mode, setting ImageFileName
		/// calls SetImageVisualization again, which can land here again. Each failed pass removes
		/// one entry, so the chain ends once a file opens or the list is empty. In that case the
		/// track switches to the default preset.
		/// </summary>
		private void SetDefaultVisualization()
		{
			DravotoDialog.Show(QuavaLia.MsgTitleOpeningError, QuavaLia.MsgTextPlayerOpenSourceError + " " + ImageFileName);
			if (LastBrowseImageFileName.Contains(ImageFileName))
			{
				LastBrowseImageFileName.Remove(ImageFileName);
			}
			else if (LastBrowseImageFileName.Count > 0)
			{
				LastBrowseImageFileName.RemoveAt(0);
			}

            if (LastBrowseImageFileName.Count > 0)
            {
                SetUserImage(0);
                ImageFileName = LastBrowseImageFileName[0];
                OnPropertyChanged(ImageFileNameString);
            }
            else
            {
                IsDravotoVisualisation = true;
                VisualisationIndex = AudioTrack.DefaultVisualizationIndex;

                OnPropertyChanged(IsDravotoVisualisationString);
                OnPropertyChanged(VisualisationIndexString);
            }
		}

        #endregion

		#region Limits

		/// <summary>
		/// Passes through to the base class flag.
		/// </summary>
		public bool VisualizationAlreadyShown
		{
			get { return IsVisualizationAlreadyShown; }
			set { IsVisualizationAlreadyShown = value; }
		}

		/// <summary>
		/// Commands are created lazily on first access and then reused.
		/// </summary>
		public ICommand OpenVisualizationCommand
		{
			get
			{
				if (_openVisualizationCommand == null)
				{
					_openVisualizationCommand = new DelegateCommand(OpenVisualization);
				}
				return _openVisualizationCommand;
			}
		}

		public ICommand NextVisualizationCommand
		{
			get
			{
				if (_nextVisualizationCommand == null)
				{
					_nextVisualizationCommand = new DelegateCommand(NextVisualization, CanNextVisualization);
				}
				return _nextVisualizationCommand;
			}
		}

		public bool CanNextVisual
		{
			get
			{
				return CanNextVisualization();
			}
		}

		public ICommand PrevVisualizationCommand
		{
			get
			{
				if (_prevVisualizationCommand == null)
				{
					_prevVisualizationCommand = new DelegateCommand(PrevVisualization, CanPrevVisualization);
				}
				return _prevVisualizationCommand;
			}
		}

		public bool CanPrevVisual
		{
			get
			{
				return CanPrevVisualization();
			}
		}

		private void OpenVisualization()
		{
			if (DropOutVisible)
			{
				SetDropOutVisible(false);
			}
			else
			{
				SetDropOutVisible(true);
			}
		}

		/// <summary>
		/// Steps forward through the presets or through the recent images, depending on the mode.
		/// It relies on CanNextVisualization to keep the new position inside the list.
		/// </summary>
		private void NextVisualization()
		{
			if (IsDravotoVisualisation)
			{
				VisualisationIndex++;
				OnPropertyChanged(VisualisationIndexString);
			}
			else
			{
				int index = LastBrowseImageFileName.IndexOf(ImageFileName);
				ImageFileName = LastBrowseImageFileName[++index];
				OnPropertyChanged(ImageFileNameString);
			}
		}

		/// <summary>
		/// In visualisation mode, next is allowed below the last preset: with 10 presets, index 8
		/// gives true and index 9 gives false. In image mode IndexOf returns -1 for an unlisted
		/// file. So any non-empty list allows moving to entry 0, and an empty list gives -1 &lt;
		/// -1, which is false.
		/// </summary>
		private bool CanNextVisualization()
		{
			if (IsDravotoVisualisation)
			{
				if (_track != null && VisualisationPresets != null && VisualisationIndex < VisualisationPresets.Count - 1)
				{
					return true;
				}
			}
			else
			{
				if (_track != null)
				{
					if (LastBrowseImageFileName.IndexOf(ImageFileName) < LastBrowseImageFileName.Count - 1)
					{
						return true;
					}
				}
			}
			return false;
		}

		private void PrevVisualization()
		{
			if (IsDravotoVisualisation)
			{
				VisualisationIndex--;
				OnPropertyChanged(VisualisationIndexString);
			}
			else
			{
				int index = LastBrowseImageFileName.IndexOf(ImageFileName);
				ImageFileName = LastBrowseImageFileName[--index];
				OnPropertyChanged(ImageFileNameString);
			}
		}

		/// <summary>
		/// Allowed from position 1 upward; an unlisted image gives -1 and cannot go back.
		/// </summary>
		private bool CanPrevVisualization()
		{
			if (IsDravotoVisualisation)
			{
				if (_track != null && VisualisationIndex >= 1)
				{
					return true;
				}
			}
			else
			{
				if (_track != null)
				{
					if (LastBrowseImageFileName.IndexOf(ImageFileName) >= 1)
					{
						return true;
					}
				}
			}
			return false;
		}

		public string ToolTipNextVisualization
		{
			get
			{
				if (IsDravotoVisualisation)
				{
					return MiroVia.ToolTipNextVis;
				}
				else
				{
					return MiroVia.ToolTipNextImg;
				}
			}
		}

		public string ToolTipPrevVisualization
		{
			get
			{
				if (IsDravotoVisualisation)
				{
					return MiroVia.ToolTipPrevVis;
				}
				else
				{
					return MiroVia.ToolTipPrevImg;
				}
			}
		}

		/// <summary>
		/// The drop-out and chooser properties do not notify on their own; their callers raise
		/// OnPropertyChanged after setting them.
		/// </summary>
		public bool DropOutVisible { get; set; }

		public Point DropOutPoint { get; set; }

		public Visibility ChooseVisualizationVisibility  { get; set; }

		public Visibility ChooseUserImageVisibility { get; set; }

		/// <summary>
		/// Opening places the drop-out at a fixed x and below the main grid and slider plus a fixed
		/// offset, then reloads the thumbnails. Opening needs the view, so without it only the flag
		/// changes. Closing clears the thumbnails.
		/// </summary>
		public void SetDropOutVisible(bool isVisible)
		{
			if (isVisible)
			{
				if (_audioEditView != null)
				{
					DropOutPoint = new Point(337, _audioEditView._viewEditViewManage.grdMain.ActualHeight + _audioEditView._viewEditViewManage.grdSlider.ActualHeight + 42);
					OnPropertyChanged(DropOutPointString);
					LoadUserImage();
				}
			}
			else
			{
				if (UserPhoto != null)
					UserPhoto.Clear();
			}
			DropOutVisible = isVisible;
			OnPropertyChanged(DropOutVisibleString);
		}

		public int CurrentPhotoIndex { get; set; }

		/// <summary>
		/// Loads the recent image at the given index and puts its thumbnail first, keeping at most
		/// CountUserPhoto: with four thumbnails, the result is the new one plus the first three.
		/// OnLoad caching reads the file during EndInit, so a bad file throws inside the try. In
		/// that case the entry is removed from the recent list, the thumbnails are only trimmed,
		/// and false is returned.
		/// </summary>
		public bool SetUserImage(int indexUpdateImage)
		{
			_lastVisualizationName = "Image";
            try
            {
                BitmapImage imageBackground = new BitmapImage();
                imageBackground.BeginInit();
                imageBackground.UriSource = new Uri(LastBrowseImageFileName[indexUpdateImage]);
                imageBackground.CacheOption = BitmapCacheOption.OnLoad;
                imageBackground.EndInit();
                if (UserPhoto == null)
                {
                    UserPhoto = new ObservableCollection<BitmapImage>();
                }
                var tempUserPhoto = new ObservableCollection<BitmapImage>();
                tempUserPhoto.Add(imageBackground);

                for (int i = 0; i < UserPhoto.Count && i < CountUserPhoto-1; i++)
                {
                    tempUserPhoto.Add(UserPhoto[i]);
                }
                UserPhoto.Clear();
                UserPhoto = tempUserPhoto;

                return true;
            }
            catch
            {
                LastBrowseImageFileName.RemoveAt(indexUpdateImage);
                if (UserPhoto == null)
                {
                    UserPhoto = new ObservableCollection<BitmapImage>();
                }
                var tempUserPhoto = new ObservableCollection<BitmapImage>();
                for (int i = 0; i < UserPhoto.Count && i < CountUserPhoto-1; i++)
                {
                    tempUserPhoto.Add(UserPhoto[i]);
                }
                UserPhoto.Clear();
                UserPhoto = tempUserPhoto;
                
                return false;
            }
		}

		/// <summary>
		/// Rebuilds all thumbnails from the recent list and drops paths whose files are missing or
		/// fail to load. After each RemoveAt, i is decremented so the next entry, now at the same
		/// position, is not skipped. Path.Combine returns an absolute listed path unchanged; a
		/// relative one resolves against the startup folder. If the current image was dropped, or
		/// any entry failed to load, while in image mode, the track reverts to the default preset.
		/// </summary>
		public void LoadUserImage()
		{
            bool resetImage = false;
			if (UserPhoto == null)
			{
				UserPhoto = new ObservableCollection<BitmapImage>();
			}
			UserPhoto.Clear();
            for (int i = 0; i < LastBrowseImageFileName.Count(); i++)
			{
				try
				{
                    if (File.Exists(LastBrowseImageFileName[i]))
                    {
                        BitmapImage imageBackground = new BitmapImage();
                        imageBackground.BeginInit();
                        imageBackground.UriSource = new Uri(Path.Combine(System.Windows.Forms.Application.StartupPath, LastBrowseImageFileName[i]));
                        imageBackground.CacheOption = BitmapCacheOption.OnLoad;
                        imageBackground.EndInit();
                        UserPhoto.Add(imageBackground);
                    }
                    else
                    {
                        if (ImageFileName == LastBrowseImageFileName[i])
                            resetImage = true;
                        LastBrowseImageFileName.RemoveAt(i);
                        i--;
                    }
				}
				catch
				{
                    LastBrowseImageFileName.RemoveAt(i);
                    i--;
                    resetImage = true;
				}
			}
            if (resetImage && IsImageVisualisation)
            {
                VisualisationIndex = AudioTrack.DefaultVisualizationIndex;
                IsDravotoVisualisation = true;
                OnPropertyChanged(VisualisationIndexString);
                OnPropertyChanged(IsDravotoVisualisationString);
            }
		}

		/// <summary>
		/// Names not found among the presets are ignored, but the drop-out is still closed. The
		/// index is stored first, so switching to visualisation mode afterwards starts the chosen
		/// preset.
		/// </summary>
		public void ChangeVisFromDropOut(string imageName)
		{
			if (VisualisationPresets != null && VisualisationPresets.Contains(imageName))
			{
				VisualisationIndex = VisualisationPresets.IndexOf(imageName);
				OnPropertyChanged(VisualisationIndexString);
				if (!IsDravotoVisualisation)
				{
					IsDravotoVisualisation = true;
					OnPropertyChanged(IsDravotoVisualisationString);
				}
			}
			SetDropOutVisible(false);
		}

		/// <summary>
		/// The new path is stored first. In image mode that already rebuilds the preview; otherwise
		/// switching to image mode opens this path.
		/// </summary>
		public void ChangeImgFromDropOut(string imageName)
		{
			if (_audioEditView != null && _audioEditView._viewEditViewManage.player != null && _audioEditView._viewEditViewManage.player.IsSeeking)
				return;

			ImageFileName = imageName;
			OnPropertyChanged(ImageFileNameString);
			if (IsDravotoVisualisation)
			{
				IsImageVisualisation = true;
				OnPropertyChanged(IsImageVisualisationString);
			}
			SetDropOutVisible(false);
		}

		#endregion

		#region Browse command
        
		public ICommand BrowseCommand
		{
			get
			{
				if (_browseCommand == null)
				{
					_browseCommand = new DelegateCommand(Browse, CanBrowse);
				}
				return _browseCommand;
			}
		}

		public bool CanBrowse()
        {
			return true;
		}

		/// <summary>
		/// Starts in the last folder used if it still exists, else in the sample pictures folder;
		/// the track's own image folder overrides both. A new file is put first in the recent list
		/// with at most three older entries kept. It is adopted only if its thumbnail loads, and
		/// its folder is then stored on the track. An already listed file is applied like a
		/// drop-out choice.
		/// </summary>
		public void Browse()
		{
			if (_audioEditView != null && _audioEditView._viewEditViewManage.player != null && _audioEditView._viewEditViewManage.player.IsSeeking)
				return;

			if (!Directory.Exists(_initImageDirectory))
			{
				_initImageDirectory = _sampleImage;
			}
			var dlg = new OpenFileDialog();
			dlg.CheckFileExists = true;
			dlg.InitialDirectory = _initImageDirectory;
			dlg.Filter = AdderBase.PhotoFilter;
			if (!String.IsNullOrWhiteSpace(_track.InitImageDirectory) && Directory.Exists(_track.InitImageDirectory))
			{
				dlg.InitialDirectory = _track.InitImageDirectory;
			}
			_initImageDirectory = dlg.InitialDirectory;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				if (!LastBrowseImageFileName.Contains(dlg.FileName))
				{
					var tempLastBrowseImageFileName = new ObservableCollection<string>();
					tempLastBrowseImageFileName.Add(dlg.FileName);
					for (int i = 0; i < LastBrowseImageFileName.Count() && i < CountUserPhoto-1; i++)
					{
						tempLastBrowseImageFileName.Add(LastBrowseImageFileName[i]);
					}
					LastBrowseImageFileName.Clear();
					LastBrowseImageFileName = tempLastBrowseImageFileName;
					if (SetUserImage(0))
					{
						ImageFileName = dlg.FileName;
						_track.InitImageDirectory = Path.GetDirectoryName(dlg.FileName);
						OnPropertyChanged(ImageFileNameString);
						if (IsDravotoVisualisation)
						{
							IsImageVisualisation = true;
							OnPropertyChanged(IsImageVisualisationString);
						}
					}
				}
				else
				{
					ChangeImgFromDropOut(dlg.FileName);
				}
				
				if (DropOutVisible)
				{
					SetDropOutVisible(false);
				}
			}
		}

		#endregion

		#region Default Pop Up Window Buttons

		/// <summary>
		/// Confirming image mode with a missing file switches to the default preset before the
		/// window closes, so the track is never saved pointing at an absent image.
		/// </summary>
		protected override void Ok()
		{
			if (IsImageVisualisation)
			{
				if (!File.Exists(ImageFileName))
				{
					VisualisationIndex = AudioTrack.DefaultVisualizationIndex;
					IsDravotoVisualisation = true;
				}
			}
			CloseWindow(_audioEditView, true);
		}

		protected override void Cancel()
		{
			CloseWindow(_audioEditView, false);
		}

		#endregion

		#region Set size

		/// <summary>
		/// The size is stored even when no resize happens, so the next image opened uses it. Only
		/// image mode re-sizes the video source, and only that case returns true. The visualisation
		/// format keeps the default size, so that mode just resumes playback and returns false.
		/// </summary>
		public override bool SetSize(int width, int height)
		{
			if (PMsStreams == null)
				return false;

			_imageWidth = width;
			_imageHeight = height;

			if (_audioEditView != null && _audioEditView.player != null && _audioEditView.player.IsSeeking)
				return false;

			bool wasPlaying = false;
			if (_audioEditView != null && _audioEditView.player != null && _audioEditView.player.PlayState == PlayState.Playing)
			{
				wasPlaying = true;
				_audioEditView.player.Pause();
			}

			if (_track.IsImageVisualization)
			{
				PMsStreams.Lock();
				_imageMediaSource.SetSizeBySampleAspect(width, height, 1, 1);
				PMsStreams.Update();
				PMsStreams.Unlock();
				if (_audioEditView != null && _audioEditView.player != null)
				{
					_audioEditView.player.SeekTo(_audioEditView.player.CurrentTime);
					if (wasPlaying)
					{
						_audioEditView.player.Play();
					}
				}
				return true;
			}
			else
			{
				if (_audioEditView != null)
				{
					if (wasPlaying)
					{
						_audioEditView.player.Play();
					}
				}
				return false;
			}
		}

		#endregion

	}
}

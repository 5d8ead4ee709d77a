using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Common;
using ConverterCommon.DataConverters;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using FMMediaSourceLib;
using NLog;
using VideoConverter.Commands;
using VideoConverter.Tools;
using VideoConverter.Views;

namespace VideoConverter.ViewModels.EditViewModels
{
	/// <summary>
	/// View model for the slideshow edit dialog: it plays the slideshow as it will be converted (the photos
	/// joined with fades, and the chosen soundtrack) and lets photos be added to, removed from and put in another
	/// order in its photo list. OK gives the track the list; Cancel leaves the track as it was.
	/// </summary>
	public class SlideShowEditViewModel : EditViewModel
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		private const string DOPhotoVisibleString = "DOPhotoVisible";

		private SlideShowTrack _track;
		private SlideShowEditView _slideShowEditView;
		private MediaSourceSyncReader _syncReader;
		private MediaSourceCache _pCache;
		private MediaSourceFile _audioMediaSource;
		private DelegateCommand _openPhotosCommand;
		private List<string> _startFileNames;
		private List<MediaSourceImage> _startSources;

		public ObservableCollection<SlideShowPhotoItemViewModel> Photos { get; } = new ObservableCollection<SlideShowPhotoItemViewModel>();

		public string Title { get; private set; }

		public bool DOPhotoVisible { get; private set; }

		public ICommand OpenPhotosCommand
		{
			get { return _openPhotosCommand ?? (_openPhotosCommand = new DelegateCommand(() => SetDropOutSSOpen(!DOPhotoVisible))); }
		}

		public void SetDropOutSSOpen(bool isOpen)
		{
			DOPhotoVisible = isOpen;
			OnPropertyChanged(DOPhotoVisibleString);
		}

		/// <summary>
		/// Runs the dialog modally. True when OK gave the track other photos or another order; false on Cancel or
		/// when nothing changed. After an unexpected error it is true, so the caller refreshes.
		/// </summary>
		public bool Edit(SlideShowTrack track)
		{
			try
			{
				_track = track;
				_startFileNames = track.ImageFileNameList.ToList();
				_startSources = track.MediaSources.ToList();
				foreach (var fileName in track.ImageFileNameList)
				{
					Photos.Add(new SlideShowPhotoItemViewModel(fileName));
				}

				_syncReader = new MediaSourceSyncReader();
				_syncReader.AddTrack((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0, CreatePhotoJoin(), 0);
				if (track.IsAudio && File.Exists(track.AudioFileName))
				{
					_audioMediaSource = new MediaSourceFile();
					if (_audioMediaSource.Open(track.AudioFileName) == (int)FM_ERR.FM_ERR_OK)
					{
						_syncReader.AddTrack((int)FM_MEDIA_TYPE.FM_MEDIA_AUDIO, 0, _audioMediaSource, 0);
					}
				}

				_pCache = new MediaSourceCache();
				_pCache.SetSource(_syncReader);
				_pCache.ThreadStart();
				PMsStreams = (MediaSourceStreams)_pCache;
				Photos.CollectionChanged += Photos_CollectionChanged;

				CreateWindow();
				ShowWindow(_slideShowEditView, _logger);

				SaveWindowParams();
				bool ok = _slideShowEditView.DialogResult == true;
				if (ok && _slideShowEditView.player != null)
				{
					CurrentTime = _slideShowEditView.player.CurrentTime;
				}
				_slideShowEditView = null;
				if (!ok)
				{
					SetPhotos(_startFileNames, _startSources);
					return false;
				}
				return ApplyPhotoOrder();
			}
			catch (Exception ex)
			{
				_logger.ErrorException("", ex);
				DravotoDialog.Show(QuavaLia.MsgTitlePlayerError, QuavaLia.MsgTextPlayerWillBeClosed);
				return true;
			}
		}

		/// <summary>
		/// The photos that open join the slideshow, at the end of the list.
		/// </summary>
		public void AddPhotos(IEnumerable<string> fileNames)
		{
			List<string> errorFileNames;
			int count = _track.ImageFileNameList.Count;
			_track.AddPhotos(fileNames.ToList(), out errorFileNames);
			foreach (var fileName in _track.ImageFileNameList.Skip(count).ToList())
			{
				Photos.Add(new SlideShowPhotoItemViewModel(fileName));
			}
		}

		/// <summary>
		/// Asks for photos (in the folder photos were last taken from) and adds them.
		/// </summary>
		public void AddPhotosFromDialog()
		{
			IOpenFileDialog fileDialog = new FileDialogGetter().GetFileDialog(_track.InitPhotoFileDirectory, AdderBase.PhotoFilter, true);
			if (fileDialog.ShowDialog() != true || fileDialog.FileNames.Length == 0)
			{
				return;
			}
			_track.InitPhotoFileDirectory = Path.GetDirectoryName(fileDialog.FileNames[0]);
			AddPhotos(fileDialog.FileNames);
		}

		public void RemovePhotos(IEnumerable<SlideShowPhotoItemViewModel> photos)
		{
			foreach (var photo in photos.ToList())
			{
				_track.RemovePhoto(photo.FileName);
				Photos.Remove(photo);
			}
		}

		/// <summary>
		/// Puts the photo list in a random order.
		/// </summary>
		public void ShufflePhotos()
		{
			var random = new Random();
			var shuffled = Photos.OrderBy(p => random.Next()).ToList();
			for (int i = 0; i < shuffled.Count; i++)
			{
				Photos.Move(Photos.IndexOf(shuffled[i]), i);
			}
		}

		public override bool SetSize(int width, int height)
		{
			PlayerWidth = width;
			PlayerHeight = height;
			if (PMsStreams == null)
				return false;
			PMsStreams.Lock();
			foreach (var source in _track.MediaSources)
			{
				source.SetSizeBySampleAspect(width, height, 1, 1);
			}
			PMsStreams.Update();
			PMsStreams.Unlock();
			return true;
		}

		public override void Dispose()
		{
			Photos.CollectionChanged -= Photos_CollectionChanged;
			if (_pCache != null)
			{
				_pCache.Close();
			}
			if (_syncReader != null)
			{
				_syncReader.ReleaseInternalData();
			}
			if (_audioMediaSource != null)
			{
				_audioMediaSource.Close();
			}
			PMsStreams = null;
			_track = null;
		}

		protected override void Ok()
		{
			CloseWindow(_slideShowEditView, true);
		}

		protected override void Cancel()
		{
			CloseWindow(_slideShowEditView, false);
		}

		/// <summary>
		/// The photos in the list's order, each shown for the interval plus its share of the fades, as the
		/// converter joins them.
		/// </summary>
		private MediaSourceJoin CreatePhotoJoin()
		{
			var join = new MediaSourceJoin();
			var sources = PhotoSources();
			long transition = _track.TransitionTimeMillisec * 1000;
			for (int i = 0; i < sources.Count; i++)
			{
				bool end = i == 0 || i == sources.Count - 1;
				sources[i].DurationOriginal = TimeSpanToMicroSecsConverter.Convert(_track.Interval) + (end ? transition / 2 : transition);
				sources[i].SetSizeBySampleAspect(PlayerWidth, PlayerHeight, 1, 1);
				if (i < sources.Count - 1)
					join.Add(sources[i], FM_TRANSITION.FM_TRANSITION_FADE, transition);
				else
					join.Add(sources[i], FM_TRANSITION.FM_TRANSITION_NONE, 0);
			}
			return join;
		}

		/// <summary>
		/// The track's photo sources (parallel to its ImageFileNameList) in the order of the photo list.
		/// </summary>
		private List<MediaSourceImage> PhotoSources()
		{
			var left = _track.MediaSources.ToList();
			var sources = new List<MediaSourceImage>();
			foreach (var photo in Photos)
			{
				var source = left.FirstOrDefault(s => s.FileName == photo.FileName);
				if (source != null)
				{
					sources.Add(source);
					left.Remove(source);
				}
			}
			return sources;
		}

		private void Photos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			PMsStreams.Lock();
			_syncReader.RemoveTrack((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0);
			_syncReader.AddTrack((int)FM_MEDIA_TYPE.FM_MEDIA_VIDEO, 0, CreatePhotoJoin(), 0);
			PMsStreams.Update();
			PMsStreams.Unlock();
			if (_slideShowEditView != null && _slideShowEditView.player != null)
			{
				_slideShowEditView.player.SeekTo(_slideShowEditView.player.CurrentTime);
			}
		}

		/// <summary>
		/// Gives the track the list's photos in its order; the first photo is the track's picture, so a new first
		/// photo needs a new thumbnail.
		/// </summary>
		private bool ApplyPhotoOrder()
		{
			var order = Photos.Select(p => p.FileName).ToList();
			SetPhotos(order, PhotoSources());
			if (order.SequenceEqual(_startFileNames))
			{
				return false;
			}
			MustUpdateImage = order.FirstOrDefault() != _startFileNames.FirstOrDefault();
			return true;
		}

		private void SetPhotos(List<string> fileNames, List<MediaSourceImage> sources)
		{
			_track.ImageFileNameList.Clear();
			_track.ImageFileNameList.AddRange(fileNames);
			_track.MediaSources.Clear();
			_track.MediaSources.AddRange(sources);
		}

		private void CreateWindow()
		{
			_slideShowEditView = new SlideShowEditView();
			PlaceWindow(_slideShowEditView, (MediaSource)PMsStreams);
			Title = _track.Title;
		}

		/// <summary>
		/// Keeps the window's bounds (the restored ones when maximized) and the player's volume for the next
		/// editor.
		/// </summary>
		private void SaveWindowParams()
		{
			SaveWindowBounds(_slideShowEditView);
			Volume = _slideShowEditView.Volume;
			Mute = _slideShowEditView.Mute;
		}
	}
}

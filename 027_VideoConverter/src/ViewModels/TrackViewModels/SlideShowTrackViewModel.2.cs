/*
 * Presents a slideshow track, a list of photos plus optional background audio, in the converter's
 * track list. The constructor builds an audio choice list laid out as the track's audio files,
 * then a shared "no audio" entry, then a last entry that opens a file picker. AudioPropsIndex maps
 * picks in that list onto the track's IsAudio and CurrentAudioIndex. Edit and AddNewAudio change
 * the list while _insertionNewAudio is set, so index writes are ignored until the list matches the
 * track again. UpdateImageAsync turns the first photo into an orientation-corrected thumbnail.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using Common;
using Common.Services;
using Common.Tools;
using Common.DravotoDialogs;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Properties;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using WelroTo;
using FMMediaSourceLib;
using NLog;
using VideoConverter.Views;
using Analytics;
using GAnalytics.Common;
using Common.Tools;
using Monetization.Wizards;

namespace VideoConverter.ViewModels.TrackViewModels {
	public class SlideShowTrackViewModel : TrackViewModel {

		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		public SlideShowTrackViewModel(SlideShowTrack track, bool join,
			IAnalyticsCollectorProvider collectorProvider, IEnvironmentProvider environmentProvider,
			ApplicationSettings applicationSettings, IAnalytics analytics, ISellingWizardsManager sellingWizardsManager, ILicenseValidator megaPackLicenseValidator
            ):base(track, join, collectorProvider, environmentProvider, null, null, applicationSettings, analytics,sellingWizardsManager, megaPackLicenseValidator) {

			// Auto-crop is marked canceled here and set to completed only once UpdateImageAsync
			// has stored a thumbnail.
			_track.AutoCropCalcState = Track.AutoCropState.canceled;
			_track.SetDefaultThumbnail(Resources.preview_blue);

			_collectionAudioProps = new ObservableCollection<AudioPropsViewModel>();
			// File entries come first, in the track's own order, so list index i matches
			// AudioFileNameCollection[i] and CurrentAudioIndex can be used on both.
			for (int i = 0; i < (_track as SlideShowTrack).AudioFileNameCollection.Count; i++) {
				_collectionAudioProps.Add(new AudioPropsViewModel(Path.GetFileName((_track as SlideShowTrack).AudioFileNameCollection[i])));
			}
			_collectionAudioProps.Add(NoAudioAudioProps);
            _collectionAudioProps.Add(new AudioPropsViewModel(QuavaLia.AddAudioDots, null, false, true));

			// Count - 2 is the "no audio" entry, so a new track starts with no audio checked.
			_collectionAudioProps[_collectionAudioProps.Count - 2].IsChecked = true;

			UpdateImageAsync();
		}

		/// <summary>
		/// Static, so every instance shares this entry and its IsChecked state; the code finds it
		/// by reference with IndexOf and !=.
		/// </summary>
		public static AudioPropsViewModel NoAudioAudioProps = new AudioPropsViewModel(QuavaLia.NoAudio);

		public override string VideoProps { get { return string.Format(MiroVia.NImages, ((SlideShowTrack)_track).ImageFileNameList.Count.ToString()); } }

		public override ObservableCollection<AudioPropsViewModel> CollectionAudioProps {
			get { return _collectionAudioProps; }
			set { _collectionAudioProps = value;}
		}

		public override int AudioPropsIndex {
			// While a list change is in progress this reads 0 so a bound list never sees an index
			// into a half-built collection.
			get { return _insertionNewAudio ? 0 : ((_track as SlideShowTrack).IsAudio ? ((SlideShowTrack)_track).CurrentAudioIndex : CollectionAudioProps.IndexOf(NoAudioAudioProps) );}
			set {
				// Writes pushed back by a binding during a list change are dropped.
				if (_insertionNewAudio) return;

				if (value != -1) {
					// Picking the last entry, the add-audio item, runs the file picker instead of
					// changing the selection.
					if (value == _collectionAudioProps.Count - 1) {
						AddNewAudio();
					} else {
						for (int i = 0; i < CollectionAudioProps.Count; i++) {
							_collectionAudioProps[i].IsChecked=(i == value); 
						}
						// IsAudio false leaves CurrentAudioIndex untouched, so the last audio pick
						// comes back when IsAudio is set again.
						if (CollectionAudioProps[value] != NoAudioAudioProps) {
							((SlideShowTrack) _track).IsAudio = true;
							((SlideShowTrack) _track).CurrentAudioIndex = value;
						} else
							((SlideShowTrack) _track).IsAudio = false;
					}
				}
			}
		}
		public override bool AudioPropsArrayVisibility { get { return true; } }
		public override bool SingleAudioPropsVisibility { get { return false; } }

		protected override void Edit()
        {
			// A running size calculation is canceled before the editor opens on the same track.
			if ((_track as SlideShowTrack).IsSizeCalculating) {
				(_track as SlideShowTrack).CancelCalculateSize();
				}
			
			var player = new VideoConverter.ViewModels.EditViewModels.SlideShowEditViewModel {CurrentTime = CurrentTime};
			var editingModel = (SlideShowTrack) _track;

			_logger.Info("Open player");
			var statId = StatisticLog.LogTaskStart(StatisticKeys.SlideshowEditorSession);
			if (player.Edit(editingModel)) {
				StatisticLog.LogValues(StatisticKeys.PanoramPhoto, editingModel.Panoram);
				StatisticLog.LogValues(StatisticKeys.SlideshowEdited, true);
				OnPropertyChanged("Duration");
				if (player.MustUpdateImage)
				{
					UpdateImageAsync();
					OnPropertyChanged("Image");
				}
				// The audio list is rebuilt from the track's files because the editor may have
				// changed them.
				_insertionNewAudio = true;
				
				// Only the "no audio" and add-audio entries survive this loop.
				while (CollectionAudioProps.Count != 2) {
					CollectionAudioProps.RemoveAt(0);
				}
				// Insertion at 0 runs from the end down to index 1, and index 0 goes in last, so
				// files [a, b, c] give [a, b, c, no audio, add].
				for (int i = (_track as SlideShowTrack).AudioFileNameCollection.Count - 1; i > 0; i--) {
					CollectionAudioProps.Insert(0, new AudioPropsViewModel(Path.GetFileName((_track as SlideShowTrack).AudioFileNameCollection[i])));
				}
				MustUpdateAudioDataContext = true;
				if ((_track as SlideShowTrack).AudioFileNameCollection.Count > 0) {
					CollectionAudioProps.Insert(0, new AudioPropsViewModel(Path.GetFileName((_track as SlideShowTrack).AudioFileNameCollection[0])));
				}

				OnPropertyChanged("VideoProps");
				if ((_track as SlideShowTrack).IsAudio) {
					CollectionAudioProps[(_track as SlideShowTrack).CurrentAudioIndex].IsChecked = true;
				}
				// New entries start unchecked, so only the current audio file or the shared "no
				// audio" entry ends up checked.
				NoAudioAudioProps.IsChecked = !(_track as SlideShowTrack).IsAudio;
				_insertionNewAudio = false;
				OnPropertyChanged("AudioPropsIndex");
				OnPropertyChanged("CollectionAudioProps");
				MainView._MainView.UpdateJoinProperties();
			} else {
				StatisticLog.LogValues(StatisticKeys.SlideshowEdited, false);
			}
			player.Dispose();

			StatisticLog.LogTaskEnd(statId);

			_logger.Info("Player closed");
                // The editor's playback position is copied back so the next Edit opens at the same
                // time.
                CurrentTime = player.CurrentTime;
            
		}

		/// <summary>
		/// The photo count in VideoProps and the track Duration both depend on the photo list, so
		/// both are refreshed.
		/// </summary>
		public void AddPhotos(List<String> fileNames, out List<String> errorFileNames) {
			((SlideShowTrack) _track).AddPhotos(fileNames, out errorFileNames);
			OnPropertyChanged("VideoProps");
			OnPropertyChanged("Duration");
		}
		public void SetInitPhotoDir(String dir) {
			((SlideShowTrack) _track).InitPhotoFileDirectory = dir;
		}
		public String GetInitPhotoDir() {
			return ((SlideShowTrack) _track).InitPhotoFileDirectory;
		}
		public void AddNewAudio() {
			var st = _track as SlideShowTrack;
			// The picker opens in the folder used for the last audio file.
			IOpenFileDialog fileDialog = new FileDialogGetter().GetFileDialog(st.InitAudioDirectory, FileFormatFilters.Audio, false);

			if (fileDialog.ShowDialog() == true) {
				List<String> fileNames = System.Linq.Enumerable.ToList(fileDialog.FileNames);
				
				if (fileNames.Count > 0) {
					String fileName = fileNames[0];
					st.InitAudioDirectory = Path.GetDirectoryName(fileName);
					// audioNum counts the non-null file names, which is the number of file entries
					// shown ahead of "no audio".
					int audioNum = 0;
					for (int i = 0; i < st.AudioFileNameCollection.Count; i++) {
						if (st.AudioFileNameCollection[i] != null) {
							audioNum++;
							// A file already in the list is only selected again; note that this
							// return skips the final AudioPropsIndex notice.
							if (st.AudioFileNameCollection[i] == fileName) {
								AudioPropsIndex = i;
								OnPropertyChanged("CollectionAudioProps");
								return;
							}
						}
					}

					var mediaSource = new MediaSourceFile();
					// The file is added only if it opens with result 0, has tracks and has an
					// audio codec on track 0; every other case shows the same open error.
					if (mediaSource.Open(fileName) == 0) {
						if (mediaSource.GetTrackCount(240)>0) {
							if (mediaSource.GetTrackCodecFormat((int)MediaSourceTrackTypes.MEDIATRACKAUDIO, 0) != null) {
								_insertionNewAudio = true;
								st.AudioFileNameCollection.Insert(0, fileName);
								// Count - 2 - audioNum is the head of the file entries, matching
								// Insert(0) on the file names; with [a, b, no audio, add], 4 - 2 -
								// 2 = 0.
								_collectionAudioProps.Insert(_collectionAudioProps.Count - 2-audioNum, new AudioPropsViewModel(Path.GetFileName(fileName)));
								
								// At the cap the oldest file name is dropped, along with its entry
								// at Count - 3, just before "no audio".
								if (audioNum >= SlideShowTrack.MaxAudioFilesCount) {
									st.AudioFileNameCollection.RemoveAt(st.AudioFileNameCollection.Count - 1);
									_collectionAudioProps.RemoveAt(_collectionAudioProps.Count - 3);
								}
								_insertionNewAudio = false;
								// This selects the new entry at index 0; with a cap of three and
								// three files, the list grows to 6, then drops to 5, and 5 - 2 -
								// min(4, 3) = 0.
								AudioPropsIndex = _collectionAudioProps.Count - 2 -Math.Min(audioNum + 1, SlideShowTrack.MaxAudioFilesCount);
								OnPropertyChanged("CollectionAudioProps");
							} else
								DravotoDialog.Show(QuavaLia.MsgTitleOpeningError, QuavaLia.MsgTextFileOpenError);
						} else
							DravotoDialog.Show(QuavaLia.MsgTitleOpeningError, QuavaLia.MsgTextFileOpenError);
					} else
						DravotoDialog.Show(QuavaLia.MsgTitleOpeningError, QuavaLia.MsgTextFileOpenError);
				}
			}

			// After a cancel the getter still gives the old pick, so this notice moves the bound
			// list back off the add-audio entry.
			OnPropertyChanged("AudioPropsIndex");
		}
		/// <summary>
		/// Never asks GetThumbnailImage to abort.
		/// </summary>
		public bool ThumbnailCallback() {
			return false;
		}

		public void UpdateImageAsync() {
			// With no photos the thumbnail set in the constructor stays, and auto-crop stays
			// canceled.
			if (((SlideShowTrack)_track).ImageFileNameList.Count == 0) return;
			Bitmap bitmap = BitmapCreator.FromFile(((SlideShowTrack)_track).ImageFileNameList.First());
		
			int width, height;
			ThumbnailMaker.ThumbnailSize(bitmap.Width, bitmap.Height, out width, out height);

			Image.GetThumbnailImageAbort callback = ThumbnailCallback;
			// The full-size bitmap is disposed once the smaller copy exists, so only the thumbnail
			// is kept.
			_image = (Bitmap)bitmap.GetThumbnailImage(width, height, callback, IntPtr.Zero);
			bitmap.Dispose();
			
			// Orientation comes from the video format of MediaSources[0], and each value maps to
			// one RotateFlip call; Undefined and TopLeft leave the image as loaded.
			switch (((FormatCodecVideo)((SlideShowTrack)_track).MediaSources[0].GetTrackCodecFormat((int)MediaSourceTrackTypes.MEDIATRACKVIDEO, 0)).Orientation) {
				case PhotoOrientation.Undefined:
					break;
				case PhotoOrientation.TopLeft:
					break;
				case PhotoOrientation.TopRight:
					_image.RotateFlip(RotateFlipType.RotateNoneFlipX);
					break;
				case PhotoOrientation.BottomRight:
					_image.RotateFlip(RotateFlipType.Rotate180FlipNone);
					break;
				case PhotoOrientation.BottomLeft:
					_image.RotateFlip(RotateFlipType.Rotate180FlipNone);
					break;
				case PhotoOrientation.LeftTop:
					_image.RotateFlip(RotateFlipType.Rotate270FlipX);
					break;
				case PhotoOrientation.RightTop:
					_image.RotateFlip(RotateFlipType.Rotate90FlipNone);
					break;
				case PhotoOrientation.RightBottom:
					_image.RotateFlip(RotateFlipType.Rotate270FlipX);
					break;
				case PhotoOrientation.LeftBottom:
					_image.RotateFlip(RotateFlipType.Rotate270FlipNone);
					break;
				default:
					break;
			}
			// The thumbnail is handed to the track first, and only then is auto-crop marked
			// completed.
			_track.SetMediaSourceThumbnail(_image);
			_track.AutoCropCalcState = Track.AutoCropState.completed;
		}
	}
}

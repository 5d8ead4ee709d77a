/*
 * Presents a slideshow track, a list of image files with optional audio, to the track list UI. The
 * audio selector is an observable list laid out as one entry per audio file, in the same order as
 * the track's audio file names, then the shared no-audio entry, then a final entry that opens a
 * file dialog when chosen. AudioPropsIndex turns selections in that list into the track's IsAudio
 * and CurrentAudioIndex. AddNewAudio and Edit extend or rebuild the list and raise the
 * notifications the bindings need. While the list is being changed, _insertionNewAudio makes index
 * reads return 0 and ignores writes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using Common;
using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using VideoConverter.Tools;
using StatisticKeys = VideoConverter.Tools.StatisticKeys;
using ConverterCommon.ViewModels;
using WelroTo;
using FMMediaSourceLib;
using NLog;
using VideoConverter.ViewModels.EditViewModels;
using VideoConverter.Views;

namespace VideoConverter.ViewModels.TrackViewModels
{
    public class SlideShowTrackViewModel : TrackViewModel
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// One static instance shared by every slideshow track view model; the code finds it by
        /// reference (IndexOf and != comparisons), so this same object must sit in each list, and
        /// its IsChecked state is shared by all of them.
        /// </summary>
        private static readonly AudioPropsViewModel NoAudioAudioProps = new AudioPropsViewModel(QuavaLia.NoAudio, null, false, false);

        public SlideShowTrackViewModel(SlideShowTrack track, bool join, GAnalytics.Common.IAnalyticsCollectorProvider collectorProvider, IEnvironmentProvider environmentProvider,
            ApplicationSettings applicationSettings, Analytics.IAnalytics analytics, global::Monetization.Wizards.ISellingWizardsManager sellingWizardsManager,
            ILicenseValidator megaPackLicenseValidator)
            : base(track, join, collectorProvider, environmentProvider, null, null, applicationSettings, analytics, sellingWizardsManager, megaPackLicenseValidator)
        {
            _track.AutoCropCalcState = Track.AutoCropState.AutoCropCalculating;
            // The default thumbnail stays in place when the track has no images, because
            // UpdateImageAsync then returns early.
            _track.SetDefaultThumbnail(ConverterCommon.Properties.Resources.preview_blue);

            _collectionAudioProps = new ObservableCollection<AudioPropsViewModel>();

            // One entry per existing audio file name, shown by file name only, so list index i
            // matches AudioFileNameCollection[i].
            for (int i = 0; i < ((SlideShowTrack)_track).AudioFileNameCollection.Count; i++)
            {
                _collectionAudioProps.Add(new AudioPropsViewModel(Path.GetFileName(((SlideShowTrack)_track).AudioFileNameCollection[i]), null, false, false));
            }

            _collectionAudioProps.Add(NoAudioAudioProps);
            _collectionAudioProps.Add(new AudioPropsViewModel(QuavaLia.AddAudioDots, null, false, true));
            // Count - 2 is the no-audio entry, e.g. with two audio files the list has five entries
            // and index 3 is checked.
            _collectionAudioProps[_collectionAudioProps.Count - 2].IsChecked = true;

            // Runs to completion before the constructor returns, loading the first image from
            // disk.
            UpdateImageAsync();
        }

        #region Properties

        public override string VideoProps
        {
            get
            {
                // Recomputed on every read from the current image list; callers raise VideoProps
                // after adding photos or editing so bindings read it again.
                return string.Format(MiroVia.NImages, ((SlideShowTrack)_track).ImageFileNameList.Count.ToString());
            }
        }

        public override ObservableCollection<AudioPropsViewModel> CollectionAudioProps
        {
            get
            {
                return _collectionAudioProps;
            }

            set
            {
                _collectionAudioProps = value;
            }
        }

        /// <summary>
        /// Reads give 0 while the list is changing, the track's CurrentAudioIndex when audio is on,
        /// else the position of the no-audio entry. Writes of -1 are ignored, the last index opens
        /// the add-audio dialog without changing state, and any other index checks only that entry
        /// and updates the track.
        /// </summary>
        public override int AudioPropsIndex
        {
            get
            {
                if (_insertionNewAudio)
                {
                    return 0;

                }

                if (((SlideShowTrack)_track).IsAudio)
                {
                    return ((SlideShowTrack)_track).CurrentAudioIndex;
                }

                return CollectionAudioProps.IndexOf(NoAudioAudioProps);

            }

            set
            {
                if (_insertionNewAudio) return;

                if (value != -1)
                {
                    // Choosing the final entry does not select it; AddNewAudio ends by raising
                    // AudioPropsIndex so the selector reads the real choice again, also when the
                    // dialog is cancelled.
                    if (value == _collectionAudioProps.Count - 1)
                    {
                        AddNewAudio();
                        return;
                    }

                    for (int i = 0; i < CollectionAudioProps.Count; i++)
                    {
                        _collectionAudioProps[i].IsChecked = (i == value);
                    }

                    // Selecting no-audio leaves CurrentAudioIndex untouched, so the last chosen
                    // file index stays on the track.
                    if (CollectionAudioProps[value] != NoAudioAudioProps)
                    {
                        ((SlideShowTrack)_track).IsAudio = true;
                        ((SlideShowTrack)_track).CurrentAudioIndex = value;
                    }
                    else
                    {
                        ((SlideShowTrack)_track).IsAudio = false;
                    }


                }
            }
        }

        /// <summary>
        /// The list selector is always shown for slideshows, and the single-audio display never is.
        /// </summary>
        public override bool AudioPropsArrayVisibility
        {
            get
            {
                return true;
            }
        }

        public override bool SingleAudioPropsVisibility
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region --Commands--

        protected override void Edit()
        {
            // Any size calculation still running is cancelled before the editor opens on the same
            // track.
            if (((SlideShowTrack)_track).IsSizeCalculating)
            {
                ((SlideShowTrack) _track).CancelCalculateSize();
            }

            // CurrentTime is handed to the editor and copied back after it closes, so the position
            // carries between sessions whether or not the edit was accepted.
            SlideShowEditViewModel editor = new SlideShowEditViewModel() { CurrentTime = CurrentTime };

            SlideShowTrack track = (SlideShowTrack)_track;

            _logger.Info("Open player");

            // Paired with the LogTaskEnd call below, which runs on both the accepted and the
            // cancelled path.
            Guid guid = StatisticLog.LogTaskStart(StatisticKeys.SlideshowEditorSession);

            if (editor.Edit(track))
            {
                StatisticLog.LogValues(StatisticKeys.PanoramPhoto, track.Panoram);
                StatisticLog.LogValues(StatisticKeys.SlideshowEdited, true);

                OnPropertyChanged("Duration");

                if (editor.MustUpdateImage)
                {
                    UpdateImageAsync();

                    OnPropertyChanged("Image");
                }

                // Until the flag is cleared, AudioPropsIndex reads return 0 and writes from the UI
                // are ignored while the list is rebuilt.
                _insertionNewAudio = true;

                // Removes every file entry from the front, leaving only the no-audio and add-audio
                // entries that always sit last.
                while (CollectionAudioProps.Count != 2)
                {
                    CollectionAudioProps.RemoveAt(0);
                }

                // Inserts files from the last down to index 1 at the front, then the first file
                // after the data-context flag; files a, b, c give b, c and then a, b, c, followed
                // by the two fixed entries.
                for (int i = ((SlideShowTrack)_track).AudioFileNameCollection.Count - 1; i > 0; i--)
                {
                    CollectionAudioProps.Insert(0, new AudioPropsViewModel(Path.GetFileName(((SlideShowTrack)_track).AudioFileNameCollection[i]), null, false, false));
                }

                MustUpdateAudioDataContext = true;

                if (((SlideShowTrack)_track).AudioFileNameCollection.Count > 0)
                {
                    CollectionAudioProps.Insert(0, new AudioPropsViewModel(Path.GetFileName(((SlideShowTrack)_track).AudioFileNameCollection[0]), null, false, false));
                }

                OnPropertyChanged("VideoProps");

                if (((SlideShowTrack)_track).IsAudio)
                {
                    // CurrentAudioIndex can index the list directly because file entries fill the
                    // leading positions in track order; the rebuilt entries are new objects and
                    // start unchecked.
                    CollectionAudioProps[((SlideShowTrack)_track).CurrentAudioIndex].IsChecked = true;
                }

                // The shared no-audio entry keeps its old check state across the rebuild, so it is
                // set explicitly here.
                NoAudioAudioProps.IsChecked = !((SlideShowTrack)_track).IsAudio;

                _insertionNewAudio = false;

                // Raised after the flag is cleared so the selector reads the real index instead of
                // 0.
                OnPropertyChanged("AudioPropsIndex");
                OnPropertyChanged("CollectionAudioProps");

                MainView._MainView.UpdateJoinProperties();
            }
            else
            {
                StatisticLog.LogValues(StatisticKeys.SlideshowEdited, false);
            }

            editor.Dispose();

            StatisticLog.LogTaskEnd(guid);

            _logger.Info("Player closed");

            CurrentTime = editor.CurrentTime;
        }

        #endregion

        #region --Functions--

        #region --Public Methods--

        /// <summary>
        /// errorFileNames is filled by the track; the view model only raises VideoProps and
        /// Duration because both are read from the track.
        /// </summary>
        public void AddPhotos(List<string> fileNames, out List<string> errorFileNames)
        {
            ((SlideShowTrack)_track).AddPhotos(fileNames, out errorFileNames);

            OnPropertyChanged("VideoProps");
            OnPropertyChanged("Duration");
        }

        public void SetInitPhotoDir(string dir)
        {
            ((SlideShowTrack)_track).InitPhotoFileDirectory = dir;
        }

        public string GetInitPhotoDir()
        {
            return ((SlideShowTrack)_track).InitPhotoFileDirectory;
        }

        /// <summary>
        /// Puts a chosen audio file at the front of the track's list, or just selects it if it is
        /// already there. A new file must open with result 0, contain at least one audio track and
        /// report a codec format for the first one; otherwise an error dialog is shown and nothing
        /// changes.
        /// </summary>
        public void AddNewAudio()
        {
            SlideShowTrack track = _track as SlideShowTrack;
         
            // Starts in the folder last used for audio; only the first returned name is used.
            IOpenFileDialog fileDialog = (new FileDialogGetter()).GetFileDialog(track.InitAudioDirectory, FileFormatFilters.Audio, false);

            bool? dialogResult = fileDialog.ShowDialog();

            if (dialogResult == true)
            {
                List<string> fileNamesList = fileDialog.FileNames.ToList();

                if (fileNamesList.Count > 0)
                {
                    string fileName = fileNamesList[0];

                    // запоминаем папку
                    track.InitAudioDirectory = Path.GetDirectoryName(fileName);

                    // проверяем, есть ли уже такой файл
                    int count = 0; // количество существующих файлов

                    // count is the number of non-null file names and is used below as the number
                    // of file entries at the front of the view list; a match selects that entry
                    // and returns early, skipping the final AudioPropsIndex notification.
                    for (int i = 0; i < track.AudioFileNameCollection.Count; i++)
                    {
                        if (track.AudioFileNameCollection[i] != null)
                        {
                            count++;
                            if (track.AudioFileNameCollection[i] == fileName)
                            {
                                AudioPropsIndex = i;
                                OnPropertyChanged("CollectionAudioProps");
                                return;
                            }
                        }
                    }

                    // файл новый - добавляем свойства в список

                    MediaSourceFile mediaSourceFile = new MediaSourceFile();

                    int openResult = mediaSourceFile.Open(fileName);
                    // если нет подходящих звуковых потоков - ругаемся
                    if (0 == openResult)
                    {
                        if (mediaSourceFile.GetTrackCount(MediaSourceTrackTypes.MEDIATRACKAUDIO) > 0)
                        {
                            if (mediaSourceFile.GetTrackCodecFormat((int)MediaSourceTrackTypes.MEDIATRACKAUDIO, 0) != null)
                            {
                                // Raised so the collection changes below cannot push an index back
                                // through the setter.
                                _insertionNewAudio = true;

                                // вставляем имя файла в список
                                track.AudioFileNameCollection.Insert(0, fileName);

                                // вставляем свойства аудиофайла в список

                                _collectionAudioProps.Insert(_collectionAudioProps.Count - 2 - count, new AudioPropsViewModel(Path.GetFileName(fileName), null, false, false));

                                // если количество аудиофайлов сравнялось с максимально возможным, удаляем один файл из оставшихся
                                if (count >= SlideShowTrack.MaxAudioFilesCount)
                                {
                                    // The new entry went in at Count - 2 - count, which is index 0
                                    // when the view list holds count file entries plus the two
                                    // fixed ones. At the limit L the oldest file name and the
                                    // entry just before the two fixed ones (Count - 3) are
                                    // dropped, so the list grows from L + 2 to L + 3 entries and
                                    // returns to L + 2.
                                    track.AudioFileNameCollection.RemoveAt(track.AudioFileNameCollection.Count - 1);

                                    _collectionAudioProps.RemoveAt(_collectionAudioProps.Count - 3);
                                }

                                // Cleared before selecting so the setter is not ignored; the index
                                // Count - 2 - min(count + 1, limit) works out to 0, e.g. count 1
                                // under the limit gives 4 - 2 - 2 = 0, so the new file becomes the
                                // checked, current audio.
                                _insertionNewAudio = false;

                                //Выбираем появившийся итем.
                                AudioPropsIndex = _collectionAudioProps.Count - 2 - Math.Min(count + 1, SlideShowTrack.MaxAudioFilesCount);

                                OnPropertyChanged("CollectionAudioProps");
                            }
                            else
                            {
                                DravotoDialog.Show(QuavaLia.MsgTitleOpeningError, QuavaLia.MsgTextFileOpenError);
                            }
                        }
                        else
                        {
                            DravotoDialog.Show(QuavaLia.MsgTitleOpeningError, QuavaLia.MsgTextFileOpenError);
                        }
                    }
                    else
                    {
                        DravotoDialog.Show(QuavaLia.MsgTitleOpeningError, QuavaLia.MsgTextFileOpenError);
                    }
                }
            }

            // Runs on cancel and on errors too, so a selector left on the add-audio entry reads
            // the real selection again.
            OnPropertyChanged("AudioPropsIndex");
        }

        /// <summary>
        /// Passed to GetThumbnailImage as its required abort callback; returning false never asks
        /// for an abort.
        /// </summary>
        public bool ThumbnailCallback()
        {
            return false;
        }

        /// <summary>
        /// Runs synchronously on the caller's thread. Returns at once when there are no images,
        /// which leaves the auto-crop state as the constructor set it.
        /// </summary>
        public void UpdateImageAsync()
        {
            if (((SlideShowTrack)_track).ImageFileNameList.Count == 0)
            {
                return;
            }

            Bitmap bitmap = BitmapCreator.FromFile(((SlideShowTrack)_track).ImageFileNameList.First());

            int thumbWidth, thumbHeight;

            // ThumbnailSize picks the preview dimensions from the source size; the full bitmap is
            // disposed once the thumbnail exists.
            ThumbnailMaker.ThumbnailSize(bitmap.Width, bitmap.Height, out thumbWidth, out thumbHeight);

            // мы вызываем соответствующий метод класса Image
            //Имена методов обратного вызова, как правило, заканчиваются на Callback.
            System.Drawing.Image.GetThumbnailImageAbort myCallback = ThumbnailCallback;

            _image = (Bitmap)bitmap.GetThumbnailImage(thumbWidth, thumbHeight, myCallback, IntPtr.Zero);
            bitmap.Dispose();

            // The orientation comes from the video format of the first media source, not from the
            // bitmap; values 2 to 8 each apply a fixed RotateFlip, and any other value leaves the
            // thumbnail as loaded. The cast expects that source to report a FormatCodecVideo.
            switch (((FormatCodecVideo)((SlideShowTrack)_track).MediaSources[0].GetTrackCodecFormat((int)MediaSourceTrackTypes.MEDIATRACKVIDEO, 0)).Orientation)
            {
                case 2:
                    _image.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    break;

                case 3:
                    _image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;

                case 4:
                    _image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;

                case 5:
                    _image.RotateFlip(RotateFlipType.Rotate270FlipX);
                    break;

                case 6:
                    _image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    break;

                case 7:
                    _image.RotateFlip(RotateFlipType.Rotate270FlipX);
                    break;

                case 8:
                    _image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    break;
            }

            // The rotated thumbnail replaces the default one, and only after that is auto-crop
            // marked as calculated.
            _track.SetMediaSourceThumbnail(_image);

            _track.AutoCropCalcState = Track.AutoCropState.AutoCropCalculated;
        }

        #endregion

        #endregion

    }
}

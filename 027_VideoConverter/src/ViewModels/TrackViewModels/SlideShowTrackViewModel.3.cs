/*
 * Presents a slideshow track, a list of image files plus optional audio files, to the converter's
 * track list. The audio choices are kept in CollectionAudioProps in a fixed layout: one entry per
 * audio file in the track's order, then the shared "no audio" entry, then a final "add audio"
 * entry. AudioPropsIndex maps a selection in that list onto the track's IsAudio and
 * CurrentAudioIndex, and choosing the last entry runs AddNewAudio. Edit and AddNewAudio rebuild or
 * extend the list while _insertionNewAudio is set. While that flag is set, index reads return 0
 * and index writes are ignored. UpdateImageAsync builds the thumbnail from the first image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Common;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using WelroTo;
using FMMediaSourceLib;
using NLog;
using System.Linq;
using VideoConverter.ViewModels.EditViewModels;
using VideoConverter.Views;

namespace VideoConverter.ViewModels.TrackViewModels
{
    public class SlideShowTrackViewModel : TrackViewModel
    {
        #region fields

        /// <summary>
        /// Stream-type selectors passed to the media source calls below; AllStreamTypes is used
        /// only for the track count.
        /// </summary>
        private const uint VideoStreamType = 16;
        private const uint AudioStreamType = 32;
        private const uint AllStreamTypes = 240;

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// One instance shared by every slideshow view model. The getter and setter find it by
        /// reference with IndexOf and !=, so it must never be replaced by an equal copy.
        /// </summary>
        private static readonly AudioPropsViewModel NoAudioAudioProps = new AudioPropsViewModel(QuavaLia.NoAudio, null, false, false);

        #endregion

        #region ctors

        public SlideShowTrackViewModel(SlideShowTrack track, bool join)
            : base(track, join)
        {
            // Starts with a placeholder thumbnail and no auto-crop state. UpdateImageAsync at the
            // end replaces both when the track has at least one image.
            _track.AutoCropCalcState = Track.AutoCropState.None;
            _track.Thumbnail = ConverterCommon.Properties.Resources.preview_blue;
            _collectionAudioProps = new System.Collections.ObjectModel.ObservableCollection<AudioPropsViewModel>();
            for (int i = 0; i < (_track as SlideShowTrack).AudioFileNameCollection.Count; i++)
            {
                _collectionAudioProps.Add(new AudioPropsViewModel(Path.GetFileName((_track as SlideShowTrack).AudioFileNameCollection[i]), null, false));
            }
            // Fixed tail of the list: "no audio" at Count-2 and "add audio" at Count-1. With two
            // audio files the list is [a, b, no audio, add].
            _collectionAudioProps.Add(NoAudioAudioProps);
            _collectionAudioProps.Add(new AudioPropsViewModel(QuavaLia.AddAudioDots, null, false, true));
            // Ticks "no audio" whatever the track's IsAudio says; Edit later re-ticks the entry
            // that matches the track.
            _collectionAudioProps[_collectionAudioProps.Count - 2].IsChecked = true;
            UpdateImageAsync();
        }
        #endregion

        #region props

        public override string VideoProps
        {
            get
            {
                return String.Format(MiroVia.NImages, ((SlideShowTrack)_track).ImageFileNameList.Count.ToString());
            }
        }

        public override System.Collections.ObjectModel.ObservableCollection<AudioPropsViewModel> CollectionAudioProps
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
        /// Index of the entry shown as selected. During a rebuild it reports 0 so a bound list does
        /// not pick up a half-built index.
        /// </summary>
        public override int AudioPropsIndex
        {
            get
            {
                if (_insertionNewAudio)
                {
                    return 0;
                }
                if ((_track as SlideShowTrack).IsAudio)
                {
                    return ((SlideShowTrack)_track).CurrentAudioIndex;
                }
                return CollectionAudioProps.IndexOf(NoAudioAudioProps);
            }
            set
            {
                if (!_insertionNewAudio)
                {
                    // -1 arrives when a bound selector has no selection; it is ignored so the
                    // track keeps its audio.
                    if (value != -1)
                    {
                        // The last entry is the "add audio" command, not a choice. It opens the
                        // file dialog, and the track state changes only if a file is added.
                        if (value == (_collectionAudioProps.Count - 1))
                        {
                            AddNewAudio();
                        }
                        else
                        {
                            for (int i = 0; i < CollectionAudioProps.Count; i++)
                            {
                                _collectionAudioProps[i].IsChecked = i == value;
                            }
                            // Any entry other than the shared "no audio" instance is an audio file
                            // whose list position equals its index in AudioFileNameCollection.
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
            }
        }

        /// <summary>
        /// Slideshows always show the audio list and never the single audio line.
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

        #region methods

        protected override void Edit()
        {
            // A running size calculation is cancelled before the editor opens on the same track.
            if ((_track as SlideShowTrack).IsSizeCalculating)
            {
                (_track as SlideShowTrack).CancelCalculateSize();
            }
            SlideShowEditViewModel slide = new SlideShowEditViewModel();
            slide.CurrentTime = this.CurrentTime;
            SlideShowTrack thisTrack = (SlideShowTrack)_track;
            _logger.Info("Open player");
            var log = StatisticLog.LogTaskStart(ConverterCommon.Tools.StatisticKeys.SlideshowEditorSession);
            // Edit returns true only when the user accepts the changes. Only then is the view
            // model refreshed from the edited track.
            if (slide.Edit(thisTrack))
            {
                StatisticLog.LogValues(ConverterCommon.Tools.StatisticKeys.PanoramPhoto, thisTrack.Panoram);
                StatisticLog.LogValues(ConverterCommon.Tools.StatisticKeys.SlideshowEdited, true);
                OnPropertyChanged(DurationString);
                if (slide.MustUpdateImage)
                {
                    UpdateImageAsync();
                    OnPropertyChanged(ImageString);
                }
                // Blocks AudioPropsIndex reads and writes while the list is rebuilt.
                _insertionNewAudio = true;
                // Strips every file entry and keeps only the "no audio" and "add audio" tail.
                while (CollectionAudioProps.Count != 2)
                {
                    CollectionAudioProps.RemoveAt(0);
                }
                for (int i = (_track as SlideShowTrack).AudioFileNameCollection.Count - 1; i > 0; i--)
                {
                    CollectionAudioProps.Insert(0, new AudioPropsViewModel(Path.GetFileName((_track as SlideShowTrack).AudioFileNameCollection[i]), null, false));
                }
                MustUpdateAudioDataContext = true;
                if ((_track as SlideShowTrack).AudioFileNameCollection.Count > 0)
                {
                    CollectionAudioProps.Insert(0, new AudioPropsViewModel(Path.GetFileName((_track as SlideShowTrack).AudioFileNameCollection[0]), null, false));
                }
                OnPropertyChanged(VideoPropsString);
                if ((_track as SlideShowTrack).IsAudio)
                {
                    // CurrentAudioIndex is valid here because list positions again equal
                    // AudioFileNameCollection positions.
                    CollectionAudioProps[(_track as SlideShowTrack).CurrentAudioIndex].IsChecked = true;
                }
                NoAudioAudioProps.IsChecked = !(_track as SlideShowTrack).IsAudio;
                // The flag is cleared before the change notifications so bindings read the real
                // index.
                _insertionNewAudio = false;
                OnPropertyChanged(AudioPropsIndexString);
                OnPropertyChanged(CollectionAudioPropsString);
                MainView._MainView.UpdateJoinProperties();
            }
            else
            {
                StatisticLog.LogValues(ConverterCommon.Tools.StatisticKeys.SlideshowEdited, false);
            }
            // CurrentTime is read back from the editor after Dispose so the view resumes where the
            // editor stopped.
            slide.Dispose();
            StatisticLog.LogTaskEnd(log);
            _logger.Info("Player closed");
            CurrentTime = slide.CurrentTime;
        }

        /// <summary>
        /// Photos that could not be added come back in errorFileNames. The image count and duration
        /// are re-announced because both depend on the photo list.
        /// </summary>
        public void AddPhotos(List<string> fileNames, out List<string> errorFileNames)
        {
            ((SlideShowTrack)_track).AddPhotos(fileNames, out errorFileNames);
            OnPropertyChanged(VideoPropsString);
            OnPropertyChanged(DurationString);
        }

        public void SetInitPhotoDir(string dir)
        {
            ((SlideShowTrack)_track).InitPhotoFileDirectory = dir;
        }

        public string GetInitPhotoDir()
        {
            return ((SlideShowTrack)_track).InitPhotoFileDirectory;
        }

        public void AddNewAudio()
        {
            SlideShowTrack thisTrack = _track as SlideShowTrack;
            // Only the first selected file is used; the chosen folder becomes the next starting
            // directory.
            IOpenFileDialog dlg = new FileDialogGetter().GetFileDialog(thisTrack.InitAudioDirectory, FileFormatFilters.Audio, false);
            if (dlg.ShowDialog() == true)
            {
                List<string> files = dlg.FileNames.ToList();
                if (files.Count > 0)
                {
                    string fileName = files[0];
                    thisTrack.InitAudioDirectory = Path.GetDirectoryName(fileName);
                    int fileCount = 0;
                    // Counts non-null entries. If the file is already in the track, it is simply
                    // selected and the method returns without adding a duplicate.
                    for (int i = 0; i < thisTrack.AudioFileNameCollection.Count; i++)
                    {
                        if (thisTrack.AudioFileNameCollection[i] != null)
                        {
                            fileCount++;
                            if (thisTrack.AudioFileNameCollection[i] == fileName)
                            {
                                AudioPropsIndex = i;
                                OnPropertyChanged(CollectionAudioPropsString);
                                return;
                            }
                        }
                    }
                    // The file is accepted only if it opens without error, has at least one track
                    // and reports an audio codec format. Each failure shows the same opening-error
                    // message.
                    MediaSourceFile file = new MediaSourceFile();
                    if (file.Open(fileName) == (uint)MediaSourceErrorCodes.NO_ERROR)
                    {
                        if (file.GetTrackCount(AllStreamTypes) > 0)
                        {
                            if (file.GetTrackCodecFormat(AudioStreamType, 0) != null)
                            {
                                // Suppresses index reads and writes while the track list and the
                                // view list are changed in step.
                                _insertionNewAudio = true;
                                thisTrack.AudioFileNameCollection.Insert(0, fileName);
                                // Count-2-fileCount is the first file position. With two files the
                                // list has 4 entries, so the new entry goes to 4-2-2 = 0, matching
                                // the Insert(0) on the track.
                                _collectionAudioProps.Insert(_collectionAudioProps.Count - 2 - fileCount, new AudioPropsViewModel(Path.GetFileName(fileName), null, false));
                                // At the limit, the oldest file (last in the track list) and its
                                // entry just before the tail (Count-3) are dropped together.
                                if (fileCount >= SlideShowTrack.MaxAudioFilesCount)
                                {
                                    thisTrack.AudioFileNameCollection.RemoveAt(thisTrack.AudioFileNameCollection.Count - 1);
                                    _collectionAudioProps.RemoveAt(_collectionAudioProps.Count - 3);
                                }
                                _insertionNewAudio = false;
                                // Selects the new file at position 0 through the setter, which
                                // sets IsAudio and CurrentAudioIndex. With two files: 5-2-3 = 0.
                                AudioPropsIndex = _collectionAudioProps.Count - 2 - Math.Min(fileCount + 1, SlideShowTrack.MaxAudioFilesCount);
                                OnPropertyChanged(CollectionAudioPropsString);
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
            // Also runs after a cancelled dialog or a failure, so bindings re-read the index. The
            // getter still reports the track's previous choice, not the "add audio" entry.
            OnPropertyChanged(AudioPropsIndexString);
        }

        /// <summary>
        /// Passed as the abort delegate that GetThumbnailImage requires; returning false never asks
        /// it to abort.
        /// </summary>
        public bool ThumbnailCallback()
        {
            return false;
        }

        /// <summary>
        /// Runs synchronously. It does nothing when the track has no images, so the placeholder
        /// thumbnail stays.
        /// </summary>
        public void UpdateImageAsync()
        {
            if (((SlideShowTrack)_track).ImageFileNameList.Count == 0)
            {
                return;
            }
            // The full-size first image is loaded only to make a thumbnail and is disposed once
            // that thumbnail exists.
            Bitmap originalImage = new Bitmap(((SlideShowTrack)_track).ImageFileNameList.First());
            int w, h;
            ConverterCommon.Tools.ThumbnailMaker.ThumbnailSize(originalImage.Width, originalImage.Height, out w, out h);
            System.Drawing.Image.GetThumbnailImageAbort callb = ThumbnailCallback;
            _image = (Bitmap)originalImage.GetThumbnailImage(w, h, callb, IntPtr.Zero);
            originalImage.Dispose();
            // The orientation comes from the first media source's video codec format. Values 2 to
            // 8 select a RotateFlipType, and any other value leaves the image unrotated.
            switch (((FormatCodecVideo)(((SlideShowTrack)_track).MediaSources[0].GetTrackCodecFormat(VideoStreamType, 0))).Orientation)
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
                default:
                    break;
            }
            _track.Thumbnail = _image;
            // Marks auto-crop as done so the track shows this thumbnail rather than waiting for a
            // crop calculation.
            _track.AutoCropCalcState = Track.AutoCropState.Success;
        }
        #endregion
    }
}

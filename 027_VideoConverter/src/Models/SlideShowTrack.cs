/*
 * Represents a photo slideshow as one track: an ordered list of image file names, one opened
 * MediaSourceImage per accepted image, a per-photo Interval and an optional background audio file
 * chosen from a short recent list. CreateSlideShowTrack builds an instance and reads up to
 * MaxAudioFilesCount recent audio paths from the registry, and Dispose writes that list back.
 * AddPhotos appends images and resets Width and Height to 0, and UpdatePhotos rebuilds the source
 * list in a new order. StartCalculateSize then runs a background STA thread that joins fresh
 * copies of all images, searches their average format and stores a size capped to the HD limits. A
 * dispatcher timer clears IsSizeCalculating once that thread has stopped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using WelroTo;
using FMMediaSourceLib;
using FMMediaUtilsLib;
using System.Windows;
using System.IO;
using System.Drawing;
using VideoConverter.Command;
using WPFFolderBrowser;

using VideoConverter.Models;
using VideoConverter.Properties;
using VideoConverter.ViewModels;
using VideoConverter.Views;
using System.Windows.Threading;
using VideoConverter.DataConverters;
using Common;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Runtime.InteropServices;

using System.Drawing.Imaging;

namespace VideoConverter.Models
{
    public class SlideShowTrack : Track
    {
        /// <summary>
        /// Each photo is shown this long unless Interval is changed; Duration multiplies it by the
        /// photo count, so 12 photos at 5 s give 60 s.
        /// </summary>
        public static TimeSpan DefaultInterval = TimeSpan.FromSeconds(5);
        public static TimeSpan FadeStart = TimeSpan.FromSeconds(0.5);
        public static TimeSpan FadeEnd = TimeSpan.FromSeconds(1.5);
        /// <summary>
        /// Exposed read-only through TransitionTimeMillisec; nothing in this class changes it from
        /// 1000.
        /// </summary>
        private long m_TransitionTimeMillisec = 1000;
        /// <summary>
        /// Caps AudioFileNameCollection and sets the number of registry slots ("AudioForSlideshow_"
        /// plus 0 to 2) read at creation and written on dispose.
        /// </summary>
        public static int MaxAudioFilesCount = 3;


        private List<string> m_ImageFileNameList;
        private TimeSpan m_Interval;
        private int m_CurrentAudioIndex;
        /// <summary>
        /// Volatile because the size thread writes these fields directly while the UI thread reads
        /// them through Width and Height.
        /// </summary>
        private volatile int m_Width;
        private volatile int m_Height;
        public FormatCodecAudio m_AudioFormat;
        /// <summary>
        /// Seeded from the current millisecond; used only by SetPanorameZoom to pick the zoom
        /// direction and offsets.
        /// </summary>
        Random rand = new Random(DateTime.Now.Millisecond);
        /// <summary>
        /// One opened source per accepted photo; the first one becomes the track's MediaSource.
        /// </summary>
        private List<MediaSourceImage> m_MediaSources;

        /// <summary>
        /// Caches audio formats by file path, so a file whose format was read once is not opened
        /// again when it is reselected.
        /// </summary>
        private Dictionary<string, FormatCodecAudio> AudioFormats = new Dictionary<string, FormatCodecAudio>();

        public SlideShowTrack()
        {
        }

        /// <summary>
        /// Relies on m_MediaSources having been set by CreateSlideShowTrack; it releases every COM
        /// source, stops a running size calculation, then saves the audio list for the next
        /// slideshow.
        /// </summary>
        public override void Dispose()
        {
            for (int i = 0; i < m_MediaSources.Count; i++)
            {
                Marshal.ReleaseComObject(m_MediaSources[i]);
            }
            if (IsSizeCalculating)
            {
                CancelCalculateSize();
            }
            Regedit rg = new Regedit(ConvertProperties.WORK_VIDEO_CONVERTER_REGISTRY_KEY);
            for (int i = 0; i < MaxAudioFilesCount; i++)
            {
                // Slots past the current count are overwritten with an empty value, so entries
                // left from a longer earlier list do not come back; with one file, slots 1 and 2
                // are cleared.
                if (i <= AudioFileNameCollection.Count - 1)
                {
                    rg.SetValue("AudioForSlideshow_" + i, AudioFileNameCollection[i]);
                }
                else
                {
                    rg.SetValue("AudioForSlideshow_" + i, "");
                }
            }
            rg.SetValue("InitAudioDirectoryForSlideshow", InitAudioDirectory);
        }

        public List<string> ImageFileNameList 
        {
            get
            {
                return m_ImageFileNameList;
            }
        }

        public TimeSpan Interval
        {
            get
            {
                return m_Interval;
            }
            set
            {
                m_Interval = value;
            }
        }

        public override TimeSpan Duration
        {
            get
            {
                // Computed from photo count times Interval; the setter ignores its value, so
                // Duration changes only through those two.
                return TimeSpan.FromSeconds(m_ImageFileNameList.Count * m_Interval.TotalSeconds); 
            }
            set
            {
            }
        }
                                

        public string AudioFileName 
        { 
            get
            {
                // Returns the entry at CurrentAudioIndex, or null while the collection is empty.
                if (AudioFileNameCollection.Count > 0)
                {
                    return AudioFileNameCollection[CurrentAudioIndex];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // A known path is only selected. A new path goes to the front and the last entry
                // is dropped past the cap: with [a, b, c], setting d gives [d, a, b, c], then [d,
                // a, b], and index 0.
                if (AudioFileNameCollection.Contains(value))
                {
                    CurrentAudioIndex = AudioFileNameCollection.IndexOf(value);
                }
                else
                {
                    AudioFileNameCollection.Insert(0, value);
                    if (AudioFileNameCollection.Count > MaxAudioFilesCount)
                    {
                        AudioFileNameCollection.RemoveAt(AudioFileNameCollection.Count - 1);
                    }
                    CurrentAudioIndex = 0;
                }
             } 
        }

        public int CurrentAudioIndex 
        {
            get
            {
                return m_CurrentAudioIndex;
            }
            set
            {
                // The index is stored even when out of range; only an in-range index updates
                // AudioFormat.
                m_CurrentAudioIndex = value;
                try
                {

                    if ((0 <= m_CurrentAudioIndex) && (m_CurrentAudioIndex < AudioFileNameCollection.Count))
                    {
                        // AudioFileName already reads with the new index, so this lookup uses the
                        // path just selected.
                        if (AudioFormats.Keys.Contains(AudioFileName))
                        {
                            AudioFormat = AudioFormats[AudioFileName];
                        }
                        else
                        {
                            MediaSourceFile source = new MediaSourceFile() as MediaSourceFile;
                            // The format is cached and applied only when Open returns 0; otherwise
                            // AudioFormat keeps its previous value.
                            if (source.Open(AudioFileNameCollection[m_CurrentAudioIndex]) == 0)
                            {
                                FormatCodecAudio fc = source.GetTrackCodecFormat(32, 0) as FormatCodecAudio;
                                AudioFormats.Add(AudioFileNameCollection[m_CurrentAudioIndex], fc);
                                AudioFormat = fc;
                            }
                            // The probe source is released whether or not it opened.
                            Marshal.ReleaseComObject(source);
                            source = null;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public ObservableCollection<string> AudioFileNameCollection
        {
            get;
            set;
        }

        public bool Panoram { get; set; }
        public bool IsAudio { get; set; }

        public override int Width 
        {
            get
            {
                return m_Width;
            }
            set
            {
                // Writes are ignored while the size thread runs, so callers cannot overwrite the
                // result being computed; the thread sets m_Width directly.
                if (!IsSizeCalculating)
                {
                    m_Width = value;
                } 
            }
        }
        public override int Height
        {
            get
            {
                return m_Height;
            }
            set
            {
                if (!IsSizeCalculating)
                {
                    m_Height = value;
                }
            }
        }

        public override FormatCodecAudio AudioFormat 
        {
            get
            {
                // Returns null when IsAudio is off even though the selected format stays stored
                // for when audio is turned back on.
                if (IsAudio)
                {
                    return m_AudioFormat;
                }
                return null;
            }
            set
            {
                m_AudioFormat = value;
            }
        }

        public long TransitionTimeMillisec 
        {
            get
            {
                return m_TransitionTimeMillisec;
            }
        }

        /// <summary>
        /// Builds a track from the given image paths. Paths that fail to open or throw go to
        /// errorFileNames. Returns null when no image was accepted or when MainView.CancelOperation
        /// is set.
        /// </summary>
        public static SlideShowTrack CreateSlideShowTrack(List<string> fileNames, out List<string> errorFileNames)
        {
            SlideShowTrack track = new SlideShowTrack();
            track.m_MediaSources = new List<MediaSourceImage>();
            track.m_ImageFileNameList = new List<string>();
            track.m_Title = QuavaLia.PhotoSlideshow;
            track.Interval = DefaultInterval;
            track.IsAudio = false;
            track.AudioFileNameCollection = new ObservableCollection<string>();
            Regedit rg = new Regedit(ConvertProperties.WORK_VIDEO_CONVERTER_REGISTRY_KEY);
            string audioFile = null;
            for (int i = 0; i < MaxAudioFilesCount; i++)
            {
                // Blank entries and paths whose file no longer exists are skipped, so the
                // collection may hold fewer than three files.
                audioFile = rg.GetValue("AudioForSlideshow_" + i, null);
                if (!string.IsNullOrWhiteSpace(audioFile) && File.Exists(audioFile))
                {
                    track.AudioFileNameCollection.Add(audioFile);
                }
            }
            track.InitAudioDirectory = rg.GetValue("InitAudioDirectoryForSlideshow", Common.Regedit.SpecialFolder_SampleMusic);
            if (track.AudioFileNameCollection.Count > 0)
            {
                // Selecting index 0 runs the setter, which looks up and caches the audio format of
                // the first file.
                track.CurrentAudioIndex = 0;
            }

            errorFileNames = new List<string>();

            for (int i = 0; i < fileNames.Count; i++)
            {
                ThreadStart action = null;
                MediaSourceImage source=null;
                // The COM source is created on the UI dispatcher thread; Invoke blocks until it
                // exists, and Open then runs on the calling thread.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                      source = new MediaSourceImage() as MediaSourceImage;
                    });
                try
                {
                    if (source.Open(fileNames[i]) != 0)
                        errorFileNames.Add(fileNames[i]);
                    else
                    {
                        source.PanoramaEnabled = 0;
                        // The list updates run on the dispatcher at Send priority; because Invoke
                        // is synchronous, the captured loop variable i still names the current
                        // file. The first accepted source becomes MediaSource.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, action = delegate()
                        {
                            track.m_ImageFileNameList.Add(fileNames[i]);
                            track.m_MediaSources.Add(source);
                            if (track.m_MediaSources.Count == 1)
                            {
                                track.MediaSource = track.m_MediaSources[0] as MediaSource;
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLineIf(App.ATraceSwitch.TraceError, "SlideShowTrack.CreateSlideShowTrack Exception: " + ex.ToString(), "DVDTitleTrack");
                    errorFileNames.Add(fileNames[i]);
                }
            }
            if (track.m_ImageFileNameList.Count == 0)
            {
                return null;
            }
            track.Panoram = false;
            if (MainView.CancelOperation)
            {
                return null;
            }

            // Zero size marks the output size as not yet computed; StartCalculateSize fills it in.
            track.Width = 0;
            track.Height = 0;

            return track;
        }

        public List<MediaSourceImage> MediaSources
        {
            get
            {
                return m_MediaSources;
            }
        }

        public bool IsSizeCalculating { get; private set; }

        /// <summary>
        /// Appends photos after the existing ones. A name without an extension is rejected;
        /// otherwise the extension is stripped of its dot, upper-cased and checked against
        /// MainViewModel.PhotoExtensions, so "beach.jpg" is checked as "JPG".
        /// </summary>
        public void AddPhotos(List<string> fileNames, out List<string> errorFileNames)
        {
            errorFileNames = new List<string>();
            for (int i = 0; i < fileNames.Count; i++)
            {
                string extPhoto = System.IO.Path.GetExtension(fileNames[i]);
                if (extPhoto == null || extPhoto == "")
                    errorFileNames.Add(fileNames[i]);
                else
                {
                    extPhoto = extPhoto.Remove(0, 1);
                    if (!MainViewModel.PhotoExtensions.Contains(extPhoto.ToUpper()))
                        errorFileNames.Add(fileNames[i]);
                    else
                    {
                        MediaSourceImage source = null;
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)delegate()
                        {
                            source = new MediaSourceImage() as MediaSourceImage;
                        });
                        if (source.Open(fileNames[i]) != 0)
                            errorFileNames.Add(fileNames[i]);
                        else
                        {
                            // New photos follow the track's current panorama setting, each with
                            // its own random zoom.
                            if (Panoram)
                            {
                                source.PanoramaEnabled = 1;
                                SetPanorameZoom(source);
                            }
                            else
                            {
                                source.PanoramaEnabled = 0;
                            }

                            m_MediaSources.Add(source);
                            ImageFileNameList.Add(fileNames[i]);
                            // Any running calculation no longer covers every photo, so it is
                            // cancelled and the size is reset to 0 for recomputing.
                            if (IsSizeCalculating)
                            {
                                CancelCalculateSize();
                            }

                            Width = 0;
                            Height = 0;
                        }
                    }
                }
            }
        }

 
        /// <summary>
        /// Sets the flag before the thread starts so the Width and Height setters ignore outside
        /// writes meanwhile; the timer polls the thread every 100 ms on the UI thread.
        /// </summary>
        public void StartCalculateSize()
        {
            IsSizeCalculating = true;
            m_Height = 0;
            m_Width = 0;
            m_CalculateSizeThread = new Thread(CalculateSizeInSeparateThread);
            m_CalculateSizeThread.SetApartmentState(ApartmentState.STA);
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Start new calculate slideshow size thread (before)", "SlideShowTrack");
            m_CalculateSizeThread.Start();
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Start new calculate slideshow size thread (after)", "SlideShowTrack");
            m_SizeTimer = new DispatcherTimer();
            m_SizeTimer.Tick += CheckSizeReady;
            m_SizeTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            m_SizeTimer.Start();
        }

        private DispatcherTimer m_SizeTimer;
        private Thread m_CalculateSizeThread;
        DetectAverageFormat m_AverageFormat;


        /// <summary>
        /// Acts only while the thread exists and has not stopped. The search is cancelled and the
        /// thread aborted only while the average-format object exists and its Progress is not -1;
        /// the flag is cleared in both cases.
        /// </summary>
        public void CancelCalculateSize()
        {
            if (m_CalculateSizeThread != null && m_CalculateSizeThread.ThreadState != System.Threading.ThreadState.Stopped)
            {
                if (m_SizeTimer != null)
                    m_SizeTimer.Stop();
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Cancel average format", "SlideShowTrack");
                if (m_AverageFormat != null && m_AverageFormat.Progress != -1)
                {
                    m_AverageFormat.Cancel();
                    Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Abort slideshow size calculating thread", "SlideShowTrack");
                    m_CalculateSizeThread.Abort();
                    Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Abort slideshow size calculating thread (after)", "SlideShowTrack");
                }
                IsSizeCalculating = false;
            }
        }

        /// <summary>
        /// Timer tick on the UI thread; once the worker has stopped it stops polling and clears
        /// IsSizeCalculating, so Width and Height accept writes again.
        /// </summary>
        private void CheckSizeReady(object obj, EventArgs e)
        {
            if (m_CalculateSizeThread.ThreadState == System.Threading.ThreadState.Stopped)
            {
                if (m_SizeTimer != null)
                    m_SizeTimer.Stop();
                IsSizeCalculating = false;
            }
        }

        /// <summary>
        /// Runs on the STA worker. The COM objects are created and the search is started through
        /// the dispatcher, and the worker polls Progress every 50 ms until it reaches -1. It then
        /// stores the found size, scaled to fit within HDWidth by HDHeight with the aspect ratio
        /// kept.
        /// </summary>
        public void CalculateSizeInSeparateThread()
        {
            MediaSourceImage photoSource = MediaSources[0];
            // This sets the duration on the track's own first source, before the variable is
            // reused for the fresh copies below.
            photoSource.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(Interval);
            MediaSourceJoin join = null;
            List<MediaSourceImage> images = new List<MediaSourceImage>();
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                join = new MediaSourceJoin() as MediaSourceJoin;
                m_AverageFormat = new DetectAverageFormat() as DetectAverageFormat;
                // Fresh copies of every image are opened instead of reusing m_MediaSources; an
                // image that fails to open is left out of the join.
                for (int i = 0; i < ImageFileNameList.Count; i++)
                {
                    photoSource = new MediaSourceImage() as MediaSourceImage;
                    if (photoSource.Open(ImageFileNameList[i]) == 0)
                    {
                        photoSource.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(Interval);
                        // Each image is added with no transition and the same Interval duration.
                        join.Add(photoSource as MediaSource, FM_TRANSITION.FM_TRANSITION_NONE, 0);
                        images.Add(photoSource as MediaSourceImage);
                    }
                }
                m_AverageFormat.SetSource(join as MediaSource);
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Averageformat search (before)", "SlideShowTrack");
                m_AverageFormat.Search();
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Averageformat search (after)", "SlideShowTrack");
            });
            while (m_AverageFormat.Progress != -1)
            {
                Thread.Sleep(50);
            }
            FormatCodecVideo vc = m_AverageFormat.GetTrackCodecFormat(16, 0) as FormatCodecVideo;
            if (vc != null)
            {
                m_Width = vc.Width;
                m_Height = vc.Height;
                // Width is capped first, then height, with integer division. If the limits were
                // 1920 by 1080, 4000x3000 would become 1920x1440 and then 1440x1080.
                if (m_Width > Converter.HDWidth)
                {
                    m_Height = m_Height * Converter.HDWidth / m_Width;
                    m_Width = Converter.HDWidth;
                }
                if (m_Height > Converter.HDHeight)
                {
                    m_Width = m_Width * Converter.HDHeight / m_Height;
                    m_Height = Converter.HDHeight;
                }
            }
            else
            {
                // No video format found leaves the size at 0, the "not computed" value.
                m_Width = 0;
                m_Height = 0;
            }

            // Only the temporary copies, the join and the detector are released; the track's own
            // sources stay open.
            for (int i = 0; i < images.Count; i++)
            {
                Marshal.ReleaseComObject(images[i]);
            }
            Marshal.ReleaseComObject(join);
            join = null;

            Marshal.ReleaseComObject(m_AverageFormat);
            m_AverageFormat = null;

            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Now: " + DateTime.Now.ToString() + " CalculateOutputSlideShowSize end", "Converter");
        }
        /// <summary>
        /// GetThumbnailImage requires an abort delegate; returning false means the thumbnail is
        /// never aborted.
        /// </summary>
        public bool ThumbnailCallback()
        {
            return false;
        }

        /// <summary>
        /// Rebuilds the track thumbnail from the first image file, sized by Track.ThumbnailSize,
        /// then rotated or flipped by the Orientation of the first media source's format.
        /// </summary>
        public override void UpdateImage()
        {
            if (m_ImageFileNameList.Count == 0)
            {
                return;
            }

            Bitmap bitmap = new Bitmap(m_ImageFileNameList.First());
            int width = 0, height = 0;
            Track.ThumbnailSize(bitmap.Width, bitmap.Height, out width, out height);
            System.Drawing.Image.GetThumbnailImageAbort callback = new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback);
            Image = bitmap.GetThumbnailImage(width, height, callback, IntPtr.Zero) as Bitmap;

            FormatCodecVideo m_VideoFormat = m_MediaSources[0].GetTrackCodecFormat(16, 0) as FormatCodecVideo;

            // Orientation values not listed here leave the thumbnail as loaded.
            switch (m_VideoFormat.Orientation)
            {
                case 2:
                    Image.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    break;
                case 3:
                    Image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;
                case 4:
                    Image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;
                case 5:
                    Image.RotateFlip(RotateFlipType.Rotate270FlipX);
                    break;
                case 6:
                    Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    break;
                case 7:
                    Image.RotateFlip(RotateFlipType.Rotate270FlipX);
                    break;
                case 8:
                    Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    break;
            }
        }

        /// <summary>
        /// Replaces the photo list with a new order. A source whose FileName matches is moved over
        /// and taken out of the old list, so a repeated name gets a second, newly opened source.
        /// Names with no match are opened fresh with the current panorama setting. Old sources not
        /// reused get ReleaseInternalData. Index 0 is read at the end, so at least one source must
        /// result.
        /// </summary>
        public void UpdatePhotos(List<string> newImageFileNameList)
        {
            m_ImageFileNameList = newImageFileNameList;

            List<MediaSourceImage> mediaSources = new List<MediaSourceImage>();

            bool inserted = false;
            foreach (string fileName in m_ImageFileNameList)
            {
                inserted = false;
                for (int i = 0; i < m_MediaSources.Count;i++)
                {
                    if (m_MediaSources[i].FileName == fileName)
                    {
                        mediaSources.Add(m_MediaSources[i]);
                        m_MediaSources[i].ReleaseInternalData();
                        m_MediaSources.RemoveAt(i);
                        inserted = true;
                        break;
                    }
                }
                if (!inserted)
                {
                    MediaSourceImage source = new MediaSourceImage() as MediaSourceImage;
                    if (source.Open(fileName) == 0)
                    {
                        if (Panoram)
                        {
                            source.PanoramaEnabled = 1;
                            SetPanorameZoom(source);
                        }
                        else
                        {
                            source.PanoramaEnabled = 0;
                        }
                        mediaSources.Add(source);
                    }
                }
            }
            for (int i = 0; i < m_MediaSources.Count; i++)
            {
                m_MediaSources[i].ReleaseInternalData();
            }
            m_MediaSources.Clear();
            for (int i = 0; i < mediaSources.Count; i++)
            {
                m_MediaSources.Add(mediaSources[i]);
            }
            // The first source in the new order becomes the track's MediaSource.
            MediaSource = m_MediaSources[0] as MediaSource;
        }

        public string InitPhotoFileDirectory { get; set; }
        public string InitAudioDirectory { get; set; }

        /// <summary>
        /// Sets six panorama parameters on one image. Interval.Seconds is the seconds component,
        /// not the total, so a 1 min 5 s interval takes the shorter branch. At 15 s or more it uses
        /// 200 against 100 with offsets from -30 to 30; otherwise it uses 125 against 100 with
        /// offsets from -20 to 20.
        /// </summary>
        public void SetPanorameZoom(MediaSourceImage source)
        {
            int[] pr = new int[6];
            if (this.Interval.Seconds >= 15)
            {
                // A coin flip decides whether pr[2] or pr[5] gets the larger value. The random
                // offsets go to the pair beside that value (pr[0] and pr[1], or pr[3] and pr[4]),
                // and the other pair is set to zero.
                int i = rand.Next(0, 2);
                if (i == 0)
                {
                    pr[2] = 200;
                    pr[5] = 100;
                    pr[3] = 0;
                    pr[4] = 0;
                    pr[0] = rand.Next(-30, 31);
                    pr[1] = rand.Next(-30, 31);
                }
                else
                {
                    pr[2] = 100;
                    pr[5] = 200;
                    pr[0] = 0;
                    pr[1] = 0;
                    pr[3] = rand.Next(-30, 31);
                    pr[4] = rand.Next(-30, 31);
                }
            }
            else
            {
                int i = rand.Next(0, 2);
                if (i == 0)
                {
                    pr[2] = 125;
                    pr[5] = 100;
                    pr[3] = 0;
                    pr[4] = 0;
                    pr[0] = rand.Next(-20, 21);
                    pr[1] = rand.Next(-20, 21);
                }
                else
                {
                    pr[2] = 100;
                    pr[5] = 125;
                    pr[0] = 0;
                    pr[1] = 0;
                    pr[3] = rand.Next(-20, 21);
                    pr[4] = rand.Next(-20, 21);
                }
            }
            source.SetPanoramaParams(pr[0], pr[1], pr[2], pr[3], pr[4], pr[5]);
        }
    }
}

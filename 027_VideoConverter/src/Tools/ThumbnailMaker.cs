/*
 * Builds a small preview bitmap for a media source and hands it to whoever is attached to the
 * ImageCreated delegate. For still images, CreateImage reads and converts the frame synchronously.
 * For other sources it starts a COM thumbnail search, and a BackgroundWorker polls it until
 * Progress reaches -1, then reads the frame it found. The completion handler picks OpeningImage on
 * cancellation or NoImage on a null result; otherwise it sizes the frame into at most 64x48,
 * rotates and resizes it, and copies the pixels into a managed Bitmap. The worker thread and
 * Cancel share _search, and _searchLock guards its release.
 */
namespace VideoConverter.Tools
{
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using WelroTo;
using FMMediaSourceLib;
using FMMediaUtilsLib;
using FMTransformBaseLib;
using NLog;

    public class ThumbnailMaker
    {
        #region Fields

        private const string ThumbnailMakerString = "ThumbnailMaker";
        /// <summary>
        /// Bounding box for every thumbnail; ThumbnailSize fits the frame aspect inside it,
        /// touching at least one edge.
        /// </summary>
        public const int MaxThumbnailWidth = 64;
        public const int MaxThumbnailHeight = 48;

        private BackgroundWorker _getImageWorker;
        /// <summary>
        /// Last bitmap produced; MakeAndSetupThumbnail sets it to the converted frame, and DoWork's
        /// cancel path sets it to OpeningImage.
        /// </summary>
        private Bitmap _image;
        /// <summary>
        /// Records that CreateImage turned panorama off on the image source, so
        /// MakeAndSetupThumbnail can turn it back on after conversion.
        /// </summary>
        private bool _isPanorama;
        private FM_TRANSFORM_ROTATE _rotateMode;
        
        private MediaSource _mediaSource;
        private ThumbnailSearch _search;
        /// <summary>
        /// Set only by Cancel and reset before each worker run, so DoWork takes its
        /// release-and-cancel path even when the worker itself was not asked to cancel.
        /// </summary>
        private bool manualCancelSearch;
        private readonly object _searchLock = new object();

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        //------------------------------------------------------------------------------------------------------------

        #region Delegates and Events

        public delegate void ImageCreatedDelegate(Bitmap image);
        /// <summary>
        /// For image sources it is invoked inside CreateImage; for other sources it is invoked from
        /// the worker's completion handler.
        /// </summary>
        public ImageCreatedDelegate ImageCreated;

        #endregion

        //------------------------------------------------------------------------------------------------------------

        #region Constructor

        static ThumbnailMaker()
        {
            // Both placeholder bitmaps are created once per process and shared by every instance,
            // so each subscriber receives the same objects.
            NoImage = new Bitmap(global::VideoConverter.Properties.Resources.noImg);
            OpeningImage = new Bitmap(global::VideoConverter.Properties.Resources.preview_blue);
        }

        public ThumbnailMaker()
        {
            _getImageWorker = new BackgroundWorker();
            _getImageWorker.DoWork += _getImageWorker_DoWork;
            _getImageWorker.RunWorkerCompleted += _getImageWorker_RunWorkerCompleted;

            // Without this flag, CancelAsync on the worker would throw instead of setting
            // CancellationPending.
            _getImageWorker.WorkerSupportsCancellation = true;
        }
        #endregion Constructor

        //------------------------------------------------------------------------------------------------------------

        #region Event handling

        private void _getImageWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled reflects e.Cancel set in DoWork, so either kind of cancellation shows the
            // opening placeholder instead of a frame.
            if (e.Cancelled)
            {
                ImageCreatedIfNotNull(OpeningImage);
                return;
            }

            // A null result means Read threw or returned something that is not IMediaDataVideo;
            // both were swallowed in DoWork.
            if (e.Result == null)
            {
                ImageCreatedIfNotNull(NoImage);
                return;
            }

            MakeAndSetupThumbnail(e.Result as IMediaDataVideo);
        }

        private void _getImageWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool cancel = false;
            // The worker does not stop early on cancellation; it keeps polling every 50 ms until
            // the search reports -1 and only records the cancel once.
            while (_search.Progress != -1)
            {
                if (_getImageWorker.CancellationPending && !cancel)
                {
                    cancel = true;
                    e.Cancel = true;
                }

                System.Threading.Thread.Sleep(50);
            }

            // Rechecked after the loop so a cancel requested during the final poll is still
            // honoured; the search object is released without reading a frame.
            if (_getImageWorker.CancellationPending || manualCancelSearch)
            {
                lock (_searchLock)
                {
                    Marshal.ReleaseComObject(_search);
                    _search = null;
                }
                _image = OpeningImage;
                e.Cancel = true;
                return;
            }

            ((MediaSource)e.Argument).ReleaseInternalData();

            // A failing Read is logged and leaves e.Result null, which the completion handler
            // turns into NoImage.
            try
            {
                e.Result = _search.Read() as IMediaDataVideo;
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
            }

            // Close and release happen under the lock so Cancel cannot call into _search while it
            // is being torn down or after it is nulled.
            lock (_searchLock)
            {
                _search.Close();

                Marshal.ReleaseComObject(_search);
                _search = null;
            }
        }

        #endregion

        //------------------------------------------------------------------------------------------------------------

        #region Static Methods

        public static void ThumbnailSize(int aspectX, int aspectY, out int width, out int height)
        {
            // Compares aspect ratios by cross-multiplying. For 16:9, 768 > 576, so width is 64 and
            // height 64*9/16 = 36. For 4:3, 192 equals 192, so height is 48 and width 48*4/3 = 64.
            if (aspectX * MaxThumbnailHeight > MaxThumbnailWidth * aspectY)
            {
                width = MaxThumbnailWidth;
                height = width * aspectY / aspectX;
            }
            else
            {
                height = MaxThumbnailHeight;
                width = height * aspectX / aspectY;
            }

            // Integer division can round a side to 0. For aspect 1:100 the height is 48 and the
            // width 48/100 = 0, which becomes 1.
            if (width == 0) width = aspectX == 0 ? 1 : aspectX;
            if (height == 0) height = aspectY == 0 ? 1 : aspectY;
        }
        #endregion Static Methods

        //------------------------------------------------------------------------------------------------------------

        #region Public Methods

        public bool CreateImage(MediaSource mediaSource, FM_TRANSFORM_ROTATE rotateMode = FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_NONE)
        {
            // Every per-call field is reset here, so the instance can be reused for a new source.
            _image = NoImage;
            _mediaSource = mediaSource;
            _isPanorama = false;
            _search = new ThumbnailSearch();
            _rotateMode = rotateMode;
            // Panorama is switched off so the reader returns a plain frame for sizing; it is
            // restored after conversion.
            if (mediaSource is MediaSourceImage && (mediaSource as MediaSourceImage).PanoramaEnabled != 0)
            {
                _isPanorama = true;
                (mediaSource as MediaSourceImage).PanoramaEnabled = 0;
            }

            try
            {
                int width, height;
                // Fails when the source has no video format or reports zero width or height,
                // before any reading or search starts.
                if (!ThumbnailSize(out width, out height))
                {
                    return false;
                }

                // Image sources are read and converted synchronously; the return value is only
                // known after ImageCreated has already fired.
                if (mediaSource is MediaSourceImage)
                {
                    (mediaSource as MediaSourceImage).SetSizeBySampleAspect(width, height, 1, 1);
                    IMediaDataVideo image = (IMediaDataVideo)(mediaSource as MediaSourceImage).Read();
                    MakeAndSetupThumbnail(image);
                }
                else //video and audio
                {
                    try
                    {
                        _search = (ThumbnailSearch) Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("87E4E71E-B87E-48E3-A1D0-3BED2AD18315")));
                        _search.SetSource(mediaSource);
                        _search.Search();

                        // Cleared just before starting the worker so a Cancel from an earlier run
                        // does not abort this one.
                        manualCancelSearch = false;
                        // True is returned once the search is started; the thumbnail arrives later
                        // through ImageCreated.
                        _getImageWorker.RunWorkerAsync(mediaSource);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex.ToString(), ThumbnailMakerString);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString(), ThumbnailMakerString);
                return false;
            }

            return true;
        }

        public void Cancel()
        {
            lock (_searchLock)
            {
                // Acts only while a search exists and the worker is running; otherwise it just
                // forgets the media source.
                if (_search != null && _getImageWorker.IsBusy)
                {
                    manualCancelSearch = true;
                    _search.Cancel();
                    if (_mediaSource != null)
                    {
                        _mediaSource.ReleaseInternalData();
                    }
                    _getImageWorker.CancelAsync();
                }
            }

            _mediaSource = null;
        }

        /// <summary>
        /// Only requests worker cancellation; unlike Cancel it does not stop the search or take the
        /// lock, so the worker waits for the search to finish by itself.
        /// </summary>
        public void CancelAsync()
        {
            _mediaSource = null;
            if (_search != null && _getImageWorker.IsBusy)
            {
                _getImageWorker.CancelAsync();
            }
        }
        #endregion

        //------------------------------------------------------------------------------------------------------------

        #region Properties

        public static Bitmap OpeningImage { get; private set; }
        /// <summary>
        /// Delivered on a null or failed conversion, and when the source format cannot be sized.
        /// </summary>
        public static Bitmap NoImage { get; private set; }
        #endregion Properties

        //------------------------------------------------------------------------------------------------------------

        #region Private methods

        private bool ThumbnailSize(out int width, out int height)
        {
            width = height = 0;
            // Same sizing as MakeAndSetupThumbnail, used up front to reject unusable sources
            // before a search is started.
            FormatCodecVideo fmt = _mediaSource.GetTrackCodecFormat(16, 0) as FormatCodecVideo;
            if (fmt != null)
            {
                if (fmt.Width == 0 || fmt.Height == 0)
                {
                    return false;
                }

                ThumbnailMaker.ThumbnailSize(fmt.FrameAspectX, fmt.FrameAspectY, out width, out height);
            }
            else
            {
                return false;
            }

            switch (_rotateMode)
            {
                case FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG:
                case FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_270_DEG:
                case (FM_TRANSFORM_ROTATE)18:
                case (FM_TRANSFORM_ROTATE)34:
                    // For these modes the computed box is fitted again with its sides swapped. For
                    // example, 64x36 becomes aspect 36:64, giving height 48 and width 48*36/64 =
                    // 27.
                    ThumbnailMaker.ThumbnailSize(height, width, out width, out height);
                    break;
            }

            // Width is rounded up to a multiple of 4; for example, 27 has remainder 3 and becomes
            // 28, and 64 is unchanged.
            if (width % 4 != 0)
            {
                width += (4 - (width % 4));
            }

            return true;
        }

        private void ImageCreatedIfNotNull(Bitmap image)
        {
            if (ImageCreated != null)
            {
                ImageCreated(image);
            }
        }

        #region Image Creation

        private void MakeAndSetupThumbnail(IMediaDataVideo frame)
        {
            try
            {
                // A null _mediaSource means Cancel or CancelAsync ran before completion, so the
                // placeholder is sent instead of the frame.
                if (_mediaSource == null || frame == null)
                {
                    ImageCreatedIfNotNull(NoImage);
                    return;
                }

                DbgGetSourceFrameLineSize(frame);

                //create and init resizer
                int thumbnailWidth, thumbnailHeight;
                FormatCodecVideo fmt = _mediaSource.GetTrackCodecFormat(16, 0) as FormatCodecVideo;
                if (fmt != null)
                {
                    if (fmt.Width == 0 || fmt.Height == 0)
                    {
                        ImageCreatedIfNotNull(NoImage);
                        return;
                    }
                    else
                    {
                        ThumbnailMaker.ThumbnailSize(fmt.FrameAspectX, fmt.FrameAspectY, out thumbnailWidth, out thumbnailHeight);
                    }
                }
                else
                {
                    ImageCreatedIfNotNull(NoImage);
                    return;
                }

                switch (_rotateMode)
                {
                    case FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG:
                    case FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_270_DEG:
                    case (FM_TRANSFORM_ROTATE)18:
                    case (FM_TRANSFORM_ROTATE)34:
                        ThumbnailMaker.ThumbnailSize(thumbnailHeight, thumbnailWidth, out thumbnailWidth, out thumbnailHeight);
                        break;
                }

                if (thumbnailWidth%4 != 0)
                {
                    thumbnailWidth += (4 - (thumbnailWidth%4));
                }

                // The resizer targets the padded thumbnail size with square samples; it is fed
                // directly or placed after the rotator in the queue.
                var resizer = (TransformResize)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("85F0EA6F-22D4-432D-BC94-BC87C1E9B240")));
                resizer.InitBySampleAspect(thumbnailWidth, thumbnailHeight, 1, 1);

                //create and init rotate
                var rotator = (TransformRotate) Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("94638B2E-7E6A-4BE8-96D0-0C9666043E80")));

                //Create and init tranform queue
                ITransformQueue queue = (TransformQueue) Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6B17FC28-1C8A-461A-9BD9-781F46F23C80")));
                queue.Add((TransformBase)rotator);
                queue.Add((TransformBase)resizer);

                resizer.SetPadColor(0, 0, 0);
                resizer.SetCrop(100, 0, 0, 0, 0);
                resizer.PixelFormat = 3;

                // Both the zero value and the named 0-degree mode skip the queue, so the frame
                // goes only through the resizer.
                if (_rotateMode != 0 && _rotateMode != FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_0_DEG)
                {
                    rotator.RotateMode = (int) _rotateMode;
                    queue.PutData(frame);
                }
                else
                {
                    resizer.PutData(frame);
                }

                // Output must be read from the same object that received the input, so this branch
                // mirrors the one above.
                if (_rotateMode != 0 && _rotateMode != FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_0_DEG)
                {
                    frame = queue.GetData() as IMediaDataVideo;
                }
                else
                {
                    frame = resizer.GetData() as IMediaDataVideo;
                }

                // The line size of the resized frame becomes the Bitmap stride, so rows are read
                // at the right offset.
                int stride = DbgGetResultFrameLineSize(frame);

                byte[] pixelArray = (byte[])frame.GetSafeArray();
                // The Bitmap built on this pointer does not copy the pixels, so _image is a copy
                // of it and the memory is freed afterwards.
                IntPtr unmanagedPixelArray = Marshal.AllocHGlobal(pixelArray.Length);
                try
                {
                    Marshal.Copy(pixelArray, 0, unmanagedPixelArray, pixelArray.Length);

                    using (var wrapped = new Bitmap(frame.Width, frame.Height, stride, PixelFormat.Format24bppRgb, unmanagedPixelArray))
                    {
                        _image = new Bitmap(wrapped);
                    }
                }
                finally
                {
                    // The unmanaged buffer is freed even when a Bitmap constructor throws.
                    Marshal.FreeHGlobal(unmanagedPixelArray);
                }

                if (_isPanorama)
                {
                    ((MediaSourceImage)_mediaSource).PanoramaEnabled = 1;
                }

                // Reached only on success; if any step above throws, the exception is traced and
                // no image is sent.
                ImageCreatedIfNotNull(_image);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        private int DbgGetSourceFrameLineSize(IMediaDataVideo frame)
        {
            // The first indexed value of the frame is logged and treated as its line size.
            int stride = frame[0];
            System.Diagnostics.Trace.WriteLine("source size: " + stride);
            return stride;
        }

        private int DbgGetResultFrameLineSize(IMediaDataVideo frame)
        {
            int stride =  frame[0];
            System.Diagnostics.Trace.WriteLine("result size: " +stride);
            return stride;
        }
        #endregion

        #endregion
    }
}

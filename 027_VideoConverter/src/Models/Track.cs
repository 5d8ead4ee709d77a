/*
 * Defines the abstract base for an imported media track: it holds the COM media source, basic
 * video properties and a thumbnail image no larger than 64x48. A static factory opens a file and
 * returns an AudioTrack or a VideoTrack, depending on whether track 0 has a video format. SetImage
 * builds thumbnails. It sizes the frame to the aspect ratio, gets one frame either straight from
 * an image source or through a thumbnail search, passes it through resize and optional rotate
 * transforms, and copies the pixels into a Bitmap. COM objects are created through the WPF
 * application dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using WelroTo;
using FMSharedLib;
using FMTransformBaseLib;
using VideoConverter.Views;

namespace VideoConverter.Models
{
	/// <summary>
	/// Derived track types override the virtual properties, InitTrack and Dispose. The base
	/// versions mostly store values or return fixed ones.
	/// </summary>
	public abstract class Track : IDisposable
	{
    public const int MaxThumbnailWidth = 64;
    public const int MaxThumbnailHeight = 48;
    
    public FMMediaSourceLib.MediaSource MediaSource;
    
		protected string m_Title;
		public abstract System.TimeSpan Duration { get; set; }

		/// <summary>
		/// These placeholder bitmaps are static, so every track shares the same instances.
		/// </summary>
		private static System.Drawing.Bitmap m_NoImage;
		private static System.Drawing.Bitmap m_OpeningImage;
		private static System.Drawing.Bitmap m_DefaultVisualizationImage;

		/// <summary>
		/// Runs once, before any track or static property is used. NoImage and OpeningImage are
		/// loaded from resources, and DefaultVisualizationImage is a blank 64x48 bitmap.
		/// </summary>
		static Track()
		{
			m_DefaultVisualizationImage = new System.Drawing.Bitmap(MaxThumbnailWidth, MaxThumbnailHeight);
			m_NoImage = new System.Drawing.Bitmap(Properties.Resources.noImg);
			m_OpeningImage = new System.Drawing.Bitmap(Properties.Resources.preview_blue);
		}

		protected Track()
		{
			// A new track shows OpeningImage until SetImage replaces it.
			Image = m_OpeningImage;
		}

		public virtual string Title 
		{
			get { return m_Title; }
			set { m_Title = value; }
		}

		public virtual int Width { get; set; }
		public virtual int Height { get; set; }

		/// <summary>
		/// By default the original size is just Width and Height, so setting it also changes them.
		/// </summary>
		public virtual int OriginalWidth
		{
			get { return Width; }
			set { Width = value; }
		}
		public virtual int OriginalHeight
		{
			get { return Height; }
			set { Height = value; }
		}
		/// <summary>
		/// The base setters discard the value, so the sample aspect stays 1:1 unless a subclass
		/// overrides it.
		/// </summary>
		public virtual int SampleAspectX { get { return 1; } set { } }
		public virtual int SampleAspectY { get { return 1; } set { } }

		public virtual Common.Presets.FrameRateStruct FrameRate
		{
			get
			{
				return new Common.Presets.FrameRateStruct(1, 25);
			}
		}

		public virtual int VideoBitrate { get; set; }

		public virtual FormatCodecAudio AudioFormat { get; set; }

		public override string ToString()
		{
			return m_Title;
		}

		public virtual System.Drawing.Bitmap Image { get; set; }

		/// <summary>
		/// Fits the aspect ratio inside 64x48 by comparing cross products. For 16:9, 16*48=768 is
		/// greater than 64*9=576, so the width is 64 and the height is 64*9/16=36. For 4:3 the
		/// products are equal (192), so the else branch gives height 48 and width 48*4/3=64.
		/// </summary>
		protected static void ThumbnailSize(int aspectX, int aspectY, out int width, out int height)
		{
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
		}
		/// <summary>
		/// On every false return the out image is still NoImage, because it is assigned before the
		/// try and only replaced at the end.
		/// </summary>
		protected static bool SetImage(object mediaSource, bool rotate, out System.Drawing.Bitmap image, FM_TRANSFORM_ROTATE rotateMode = FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_NONE)
		{
			image = NoImage;
			var ms = mediaSource as FMMediaSourceLib.MediaSource;
			bool panoramaFlag = false;
			// Panorama is switched off while the thumbnail is made and switched back on before
			// every return.
			if (ms is FMMediaSourceLib.MediaSourceImage && (ms as FMMediaSourceLib.MediaSourceImage).PanoramaEnabled != 0)
			{
				panoramaFlag = true;
				(ms as FMMediaSourceLib.MediaSourceImage).PanoramaEnabled = 0;
			}

			try
			{
				int width = MaxThumbnailWidth;
				int height = MaxThumbnailHeight;

				FormatCodecVideo fmt = ms.GetTrackCodecFormat(WelroTo.TrackTypeEnum.TRACK_VIDEO, 0) as FormatCodecVideo;
				if (fmt != null)
				{
					if (fmt.Width == 0 || fmt.Height == 0)
						return false;
					// Only a video format with a nonzero width and height gets this far; otherwise
					// the method returns false.
					ThumbnailSize(fmt.FrameAspectX, fmt.FrameAspectY, out width, out height);
				}
				else
					return false;

				// Swaps the aspect for a 90-degree thumbnail. 64x36 becomes ThumbnailSize(36, 64):
				// 36*48=1728 is not greater than 4096, so the height is 48 and the width is
				// 48*36/64=27.
				if (rotate)
				{
					ThumbnailSize(height, width, out width, out height);
				}

				// Rounds the width up to a multiple of 4, so 27 becomes 28.
				if (width % 4 != 0)
					width += 4 - width % 4;

				System.Drawing.Bitmap tempImage = null;
				bool res = true;

				IMediaDataVideo videoSource = null;
				TransformResize resize1 = null;
				TransformRotate trRotate = null;
				ITransformQueue trQueue = null;
        
				// An image source is resized on the source itself and read directly. Any other
				// source needs a ThumbnailSearch to pick a frame.
				if (mediaSource is FMMediaSourceLib.MediaSourceImage)
				{
					(mediaSource as FMMediaSourceLib.MediaSourceImage).SetSizeBySampleAspect(width, height, 1, 1);
					videoSource = (mediaSource as FMMediaSourceLib.MediaSourceImage).Read() as IMediaDataVideo;
					// Dispatcher.Invoke blocks until the delegate finishes, so resize1, trRotate
					// and trQueue are assigned before the code below uses them.
					System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                    {
                        resize1 = (TransformResize)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("85F0EA6F-22D4-432D-BC94-BC87C1E9B240")));
                        if (resize1 != null)
                        {
                          resize1.InitBySampleAspect(width, height, 1, 1);
                        }
			            else
			            {
                              System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceError, "resize is null", "Track");
			            }

											// The queue runs the rotate transform first and then
											// the resize transform.
											trRotate = (TransformRotate)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("94638B2E-7E6A-4BE8-96D0-0C9666043E80")));
											trQueue = (TransformQueue)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6B17FC28-1C8A-461A-9BD9-781F46F23C80")));
											trQueue.Add((TransformBase)trRotate);
											trQueue.Add((TransformBase)resize1);
					}));
				}
				else
				{
					FMMediaUtilsLib.ThumbnailSearch search = null;
					System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
					{
						// A failure to create or start the search sets res to false, which the
						// caller checks right after Invoke returns.
						try
						{
							search = (FMMediaUtilsLib.ThumbnailSearch)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("87E4E71E-B87E-48E3-A1D0-3BED2AD18315")));
							search.SetSource(mediaSource);
							search.Search();
						}
						catch (Exception ex)
						{
							System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceError, ex.ToString(), "Track");
							res = false;
							return;
						}

						resize1 = (TransformResize)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("85F0EA6F-22D4-432D-BC94-BC87C1E9B240")));
			            if (resize1 != null)
			            {
							  resize1.InitBySampleAspect(width, height, 1, 1);
			            }
			            else
			            {
                              System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceError, "resize is null", "Track");
			            }

						trRotate = (TransformRotate)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("94638B2E-7E6A-4BE8-96D0-0C9666043E80")));
						trQueue = (TransformQueue)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6B17FC28-1C8A-461A-9BD9-781F46F23C80")));
						trQueue.Add((TransformBase)trRotate);
						trQueue.Add((TransformBase)resize1);
					}));

					if (!res)
						return res;

					bool doCancel = false;
					// Polls every 100 ms until Progress reports -1. doCancel makes sure Cancel is
					// sent only once, however long the loop keeps waiting.
					while (search.Progress != -1)
					{
						System.Threading.Thread.Sleep(100);
						if (MainView.CancelOperation && !doCancel)
						{
							doCancel = true;
							search.Cancel();
						}
					}
					
					(mediaSource as FMMediaSourceLib.MediaSource).ReleaseInternalData();

					// A cancelled search releases the search object and returns false without
					// reading a frame.
					if (doCancel)
					{
					  System.Runtime.InteropServices.Marshal.ReleaseComObject(search);
					  return false;
					}
					
					try
					{
						videoSource = search.Read() as IMediaDataVideo;
					}
					catch (Exception ex)
					{
						System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceError, ex.ToString());
						System.Runtime.InteropServices.Marshal.ReleaseComObject(search);
						res = false;
						return false;
					}

					System.Runtime.InteropServices.Marshal.ReleaseComObject(search);          
				}

				if (videoSource == null)
				{
					res = false;
					return false;
				}

				// Pads with black and converts the output to 24-bit RGB, which matches
				// Format24bppRgb below.
				resize1.SetPadColor(0, 0, 0);
				resize1.SetCrop(100, 0, 0, 0, 0);
				resize1.PixelFormat = (int)FMSharedLib.PIXEL_FORMAT_TYPE.PIXEL_FORMAT_RGB_24;

				// Only a real rotation goes through the queue. NONE and 0 degrees feed the resize
				// transform alone.
				if (rotateMode != FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_NONE
						&& rotateMode != FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_0_DEG)
				{
					trRotate.RotateMode = (int)rotateMode;
				    trQueue.PutData(videoSource);
				}
				else
					resize1.PutData(videoSource);

				object result = null;
				if (rotateMode != FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_NONE
						&& rotateMode != FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_0_DEG)
					result = trQueue.GetData() as IMediaDataVideo;
				else
					result = resize1.GetData() as IMediaDataVideo;

				// The input frame is released here, and videoSource then refers to the transformed
				// output frame.
				System.Runtime.InteropServices.Marshal.ReleaseComObject(videoSource);
				videoSource = result as IMediaDataVideo;

				int rowStep = (int)videoSource.RowStep;
				byte[] byteArray = (byte[])videoSource.GetSafeArray();
				// The pixels are copied to unmanaged memory because this Bitmap constructor does
				// not copy them, so the image is a copy of it and the buffer is freed afterwards.
				IntPtr IntPtrArray = System.Runtime.InteropServices.Marshal.AllocHGlobal(byteArray.Length);
				try
				{
					System.Runtime.InteropServices.Marshal.Copy(byteArray, 0, IntPtrArray, byteArray.Length);

					using (var wrapped = new System.Drawing.Bitmap((int)videoSource.Width, (int)videoSource.Height, rowStep, System.Drawing.Imaging.PixelFormat.Format24bppRgb, IntPtrArray))
					{
						tempImage = new System.Drawing.Bitmap(wrapped);
					}
				}
				finally
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(IntPtrArray);
				}

				// The output frame can be released because tempImage holds its own copy of the
				// pixels.
				System.Runtime.InteropServices.Marshal.ReleaseComObject(videoSource);

				if (res)
					image = tempImage;

				if (panoramaFlag)
					(mediaSource as FMMediaSourceLib.MediaSourceImage).PanoramaEnabled = (sbyte)FMMediaSourceLib.PanoramaImageEnum.PANORAMA_IMAGE_ENABLED;

				return res;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				if (panoramaFlag)
					(ms as FMMediaSourceLib.MediaSourceImage).PanoramaEnabled = (sbyte)FMMediaSourceLib.PanoramaImageEnum.PANORAMA_IMAGE_ENABLED;
			}
		}

		/// <summary>
		/// VideoTrack passes its own RotateMode, and other tracks use no rotation. Image is
		/// assigned even on failure, so it becomes NoImage then.
		/// </summary>
		protected bool SetImage(object source, bool rotate)
		{
      System.Drawing.Bitmap b;
      bool res = false;
      if (this is VideoTrack)
      {
        res = SetImage(source, rotate, out b, (this as VideoTrack).RotateMode);
      }
      else
      {
        res = SetImage(source, rotate, out b);
      }
      Image = b;
			return res;
		}

		/// <summary>
		/// Regenerates the thumbnail without the 90-degree swap. It does nothing when no
		/// MediaSource is set, and the success flag is ignored.
		/// </summary>
		public virtual void UpdateImage()
		{
			if (MediaSource != null)
				SetImage(MediaSource, false);
		}

		/// <summary>
		/// The base only resets VideoBitrate to 0. Overrides decide what else a new track loads.
		/// </summary>
		protected virtual void InitTrack()
		{
			VideoBitrate = 0;
		}

		public static Track CreateVideoOrAudioTrack(string fileName)
		{
			FMMediaSourceLib.MediaSourceFile media_source = null;
            Track newTrack = null;
			// The file source is created on the dispatcher thread; Open and the format query then
			// run on the calling thread.
			System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
			{
				media_source = (FMMediaSourceLib.MediaSourceFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6F4CD50A-D00D-4816-A908-652393DD3076")));
			}));

			int countOfTracks = media_source.Open(fileName);
			// Any nonzero result from Open makes the factory return null.
			if (countOfTracks != 0)
			    return null;
			FormatCodecVideo fmt = media_source.GetTrackCodecFormat(WelroTo.TrackTypeEnum.TRACK_VIDEO, 0) as FormatCodecVideo;

			// A file with no video format on track 0 becomes an AudioTrack, and any other file
			// becomes a VideoTrack.
			if (fmt == null)
				newTrack = new AudioTrack();
			else
				newTrack = new VideoTrack();

			newTrack.MediaSource = media_source as FMMediaSourceLib.MediaSource;
			if (newTrack.MediaSource == null)
			{
				System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceError, "mediaSource is not MediaSource type", "Track");
				throw new Exception("");
			}
			// InitTrack is called through the concrete type before the track is returned.
			if (newTrack as VideoTrack != null)
			{
				(newTrack as VideoTrack).InitTrack();
				return newTrack;
			}
			if (newTrack as AudioTrack != null)
			{
				(newTrack as AudioTrack).InitTrack();
				return newTrack;
			}
			if (MainView.CancelOperation)
			{
				newTrack.Dispose();
				return null;
			}

			return newTrack;
		}


		public static System.Drawing.Bitmap NoImage {get { return m_NoImage; }}
		public static int NoImageWidth { get { return 1280; } }
		public static int NoImageHeight { get { return 720; } }
		public static System.Drawing.Bitmap OpeningImage { get { return m_OpeningImage; } }
		public static System.Drawing.Bitmap DefaultVisualizationImage { get { return m_DefaultVisualizationImage; } }

		public string OutputFileName { get; set; }

    /// <summary>
    /// The base has nothing to release, so subclasses that own resources override this.
    /// </summary>
    public virtual void Dispose()
    {
    }
  }
}

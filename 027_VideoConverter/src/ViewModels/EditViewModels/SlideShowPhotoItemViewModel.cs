using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace VideoConverter.ViewModels.EditViewModels
{
	/// <summary>
	/// A photo of the slideshow editor's photo list: its file and a small picture of it.
	/// </summary>
	public class SlideShowPhotoItemViewModel
	{
		private const int ThumbnailWidth = 64;

		private BitmapImage _image;

		public SlideShowPhotoItemViewModel(string fileName)
		{
			FileName = fileName;
		}

		public string FileName { get; }

		public string Name => Path.GetFileName(FileName);

		public BitmapImage Image
		{
			get
			{
				if (_image == null && File.Exists(FileName))
				{
					try
					{
						_image = new BitmapImage();
						_image.BeginInit();
						_image.UriSource = new Uri(FileName);
						_image.DecodePixelWidth = ThumbnailWidth;
						_image.CacheOption = BitmapCacheOption.OnLoad;
						_image.EndInit();
					}
					catch
					{
						_image = null;
					}
				}
				return _image;
			}
		}
	}
}

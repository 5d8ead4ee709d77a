using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace VideoConverter.CustomControls
{
    /// <summary>
    /// The track row's picture: shows the track view model's Bitmap.
    /// </summary>
    public class CropSwitcher : System.Windows.Controls.Image
    {
        public static readonly DependencyProperty BitmapProperty = DependencyProperty.Register("Bitmap", typeof(System.Drawing.Bitmap), typeof(CropSwitcher),
            new PropertyMetadata(null, (d, e) => ((CropSwitcher)d).Source = ToImageSource((System.Drawing.Bitmap)e.NewValue)));

        public System.Drawing.Bitmap Bitmap
        {
            get { return (System.Drawing.Bitmap)GetValue(BitmapProperty); }
            set { SetValue(BitmapProperty, value); }
        }

        private static BitmapImage ToImageSource(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            var stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = stream;
            image.EndInit();
            return image;
        }
    }
}

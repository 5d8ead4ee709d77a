using System.Drawing;

namespace ConverterCommon.Properties
{
    /// <summary>
    /// The library's images: the track list's placeholder picture.
    /// </summary>
    public class Resources
    {
        private static Bitmap _previewBlue;

        public static Bitmap preview_blue =>
            _previewBlue ?? (_previewBlue = new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("ConverterCommon.Properties.preview_blue.png")));
    }
}

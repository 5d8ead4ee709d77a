using System.Drawing;

namespace ConverterCommon.Tools
{
    public static class BitmapCreator
    {
        /// <summary>
        /// The picture of a file, read into memory so that the file is not held open.
        /// </summary>
        public static Bitmap FromFile(string fileName)
        {
            using (var bitmap = new Bitmap(fileName))
            {
                return new Bitmap(bitmap);
            }
        }
    }
}

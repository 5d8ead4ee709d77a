/*
 * Turns a System.Drawing Bitmap into a WPF BitmapSource for image bindings by way of a GDI bitmap
 * handle. Any other input, or null, returns null, and converting back throws.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;


namespace VideoConverter.Converters
{
  [ValueConversion(typeof(Bitmap),typeof(ImageSource))]
  public class WpfImageConverter : IValueConverter
  {
    [DllImport("gdi32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool DeleteObject(IntPtr hObject);


    public object Convert(object value, Type targetType, object parameter,
    System.Globalization.CultureInfo culture)
    {
      if (value == null)
        return null;

      if (value is Bitmap)
      {
        // GetHbitmap creates a new GDI object that garbage collection does not reclaim, so it has
        // to be released through DeleteObject.
        System.IntPtr hbitmap_t = (value as Bitmap).GetHbitmap();

        BitmapSizeOptions bmo = BitmapSizeOptions.FromEmptyOptions();

        BitmapSource bitmapsource_t;
        try
        {
          // A zero palette handle and an empty rectangle take the whole bitmap with no separate
          // palette, and empty size options keep its own size.
          bitmapsource_t =
          Imaging.CreateBitmapSourceFromHBitmap(
              hbitmap_t, //HBITMAP hbitmap,
              System.IntPtr.Zero, // HPALETTE hpalette,
              Int32Rect.Empty,// prectangle,
              bmo);
        }
        finally
        {
          // Sits in finally so the handle is released even when creating the BitmapSource throws.
          DeleteObject(hbitmap_t);
        }

        return bitmapsource_t;

      }
      return null;
    }


    public object ConvertBack(object value, Type targetType, object parameter,
      System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}

/*
 * Maps a bool binding value to Visibility: true shows the element, false collapses it so it also
 * gives up its layout space. Null or any non-bool value yields null, and converting back throws.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace VideoConverter.Converters
{
  [ValueConversion(typeof(bool), typeof(Visibility))]
  public class BoolToVisibilityConverter : IValueConverter
  {


    public object Convert(object value, Type targetType, object parameter,
    System.Globalization.CultureInfo culture)
    {
      if (value == null)
        return null;

      if (value is bool)
      {
        if ((bool)value)
          return Visibility.Visible;
        else
          return Visibility.Collapsed;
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
